/*
 * Unpacks archives by running the 7z command-line tool as a hidden child process, then finds files
 * in the unpacked tree, including inside nested archives. An instance is built from a source
 * archive, an output folder and a target file name. Extract unpacks the source into the output
 * folder, then either walks a backslash-separated pattern through the tree or scans the whole
 * tree, and records hits in the found-paths list. A nested archive is unpacked beside itself into
 * a folder named after the file without its last extension, and an existing folder of that name
 * counts as already unpacked. Exceptions inside Extract become messages in the error list instead
 * of propagating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;

internal sealed class ArchiveExtractor
{
    private string _path;

    private string _outDir;

    private string _fileName;

    /// <summary>
    /// Full paths of hits: files whose name matches _fileName ignoring case, or the final path of a
    /// pattern walk.
    /// </summary>
    private List<string> _lstFiles;

    /// <summary>
    /// Exception messages gathered during Extract; entries are only ever added.
    /// </summary>
    private List<string> _lstErrors;

    /// <summary>
    /// Source, output folder and file name stay null, so Extract on this instance fails at
    /// CreateDirectory and only records an error.
    /// </summary>
    public ArchiveExtractor()
    {
        this._lstFiles = new List<string>();
        this._lstErrors = new List<string>();
    }

    public ArchiveExtractor(string fileName, string path, string outDir)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(outDir) || !File.Exists(path))
            throw new ArgumentException();

        FileInfo info = new FileInfo(path);
        // Only the last extension counts: for "data.tar.gz", FileInfo.Extension gives ".gz", which
        // the list accepts.
        if (!ArchiveExtensions.Contains(info.Extension.ToLowerInvariant()))
            throw new ArgumentException("source is not an archieve.");

        this._path = path;
        this._outDir = outDir;
        this._fileName = fileName;
        this._lstFiles = new List<string>();
        this._lstErrors = new List<string>();
    }

    #region archieve static functions

    /// <summary>
    /// Lowercase extensions with a leading dot. They are used both to validate the source and to
    /// decide which found files get unpacked, so ".exe" and ".msi" files are also handed to 7z.
    /// </summary>
    public static string[] ArchiveExtensions = new string[]
   {
        ".7z",
        ".exe",
        ".gz",
        ".tgz",
        ".tar.gz",
        ".rar",
        ".001",
        ".iso",
        ".cab",
        ".zip",
        ".jar",
        ".xpi",
        ".wz",
        ".msi",
        ".dbz"
   };

    /// <summary>
    /// Gets a path inside the temp folder.
    /// </summary>
    public string BuildTempPath(string path)
    {
        if (!string.IsNullOrEmpty(path))
            return Path.Combine(Path.GetTempPath(), path);
        return Path.GetTempPath();
    }

    public static bool RunExtractor(string Archieve_Path, string outputdir)
    {
        bool status = false;
        try
        {
            // x extracts with folder paths, -o names the output folder with no space after the
            // switch, -aoa overwrites existing files without asking, and -p is given with no
            // value.
            string arguments = string.Format("x \"{0}\" -o\"{1}\" -aoa -p", Archieve_Path, outputdir);
            // Success means exit code 0. The substituted 8 for lack of space, or any exception
            // such as 7z.exe not being found, gives false.
            int result = ExtractProcess(arguments);
            status = result == 0;
        }
        catch (Exception)
        {

        }
        return status;
    }

    public static bool RunExtractorWithPassword(string Archieve_Path, string outputdir, string password)
    {
        bool status = false;
        try
        {
            // Double quotes inside the password are backslash-escaped so the quoted -p value stays
            // one argument; a null password is sent as an empty one.
            string arguments = string.Format("x \"{0}\" -o\"{1}\" -aoa -p\"{2}\"", Archieve_Path, outputdir, (password ?? string.Empty).Replace("\"", "\\\""));
            int result = ExtractProcess(arguments);
            status = result == 0;
        }
        catch (Exception)
        {

        }
        return status;
    }

    /// <summary>
    /// Returns the 7z exit code, or 8 when the error text contains "not enough space" in any letter
    /// case.
    /// </summary>
    private static int ExtractProcess(string arguments)
    {
        int result = 0;
        if (!string.IsNullOrEmpty(arguments))
        {
            #region out_vars
            ProcessStartInfo _sinfo = new ProcessStartInfo();
            _sinfo.FileName = @"7z.exe";
            _sinfo.Arguments = arguments;
            _sinfo.WindowStyle = ProcessWindowStyle.Hidden;
            _sinfo.RedirectStandardOutput = true;
            _sinfo.RedirectStandardError = true;
            _sinfo.UseShellExecute = false;
            _sinfo.CreateNoWindow = true;
            #endregion

            System.Diagnostics.Process _process = System.Diagnostics.Process.Start(_sinfo);

            // Standard error is read asynchronously while standard output is drained
            // synchronously, so neither pipe can fill up and stall the child.
            var errorRead = _process.StandardError.ReadToEndAsync();
            string fullOutput = _process.StandardOutput.ReadToEnd();
            // The space check therefore looks at the standard error text only; the standard output
            // text is read and dropped.
            fullOutput = errorRead.Result;
            _process.WaitForExit();
            if (fullOutput.ToLower().Contains("not enough space"))
            {
                result = 8;
            }
            else
            {
                result = _process.ExitCode;
            }
        }
        return result;
    }

    /// <summary>
    /// Sets the folder, every subfolder and every file beneath it to Normal, clearing flags such as
    /// read-only. A path that is not an existing folder is ignored, while null or empty throws.
    /// </summary>
    public static void ResetAttributes(string path)
    {
        if (string.IsNullOrEmpty(path))
            throw new ArgumentException();

        if (Directory.Exists(path))
        {
            DirectoryInfo info = new DirectoryInfo(path);

            info.Attributes = FileAttributes.Normal;

            foreach (string extDir in Directory.GetDirectories(path))
            {
                ResetAttributes(extDir);
            }

            foreach (string extFil in Directory.GetFiles(path))
            {
                File.SetAttributes(extFil, FileAttributes.Normal);
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns true when at least one path was found. The walk consumes the pattern, so each call
    /// needs its own pattern.
    /// </summary>
    public bool Extract(string pattern)
    {
        try
        {
            Directory.CreateDirectory(_outDir);

            // Searching goes ahead whatever 7z returns; whatever was unpacked is searched.
            RunExtractor(this._path, this._outDir);

            if (string.IsNullOrEmpty(pattern))
            {
                ExtractArcieveFromDir(this._outDir);
            }
            else
            {
                // A pattern such as "a.zip\bin\x.dll" becomes the steps a.zip, bin and x.dll,
                // walked from the output folder.
                this._pattern = pattern.Split('\\').ToList();

                this.GetFile(this._outDir);
            }
        }
        catch (Exception e)
        {
            this._lstErrors.Add(e.Message);
        }
        return this.GetFoundPaths().Count > 0;
    }

    private List<string> _pattern;

    /// <summary>
    /// Takes one pattern step per call. For the steps above, outDir\a.zip has an archive extension,
    /// so it is unpacked into outDir\a and the walk continues there. outDir\a\bin is a folder and
    /// is entered. outDir\a\bin\x.dll is neither, so the next call, with no steps left, records it.
    /// A missing step makes File.GetAttributes throw, which Extract records as an error.
    /// </summary>
    private void GetFile(string path)
    {
        if (this._pattern.Count == 0)
        {
            this.GetFoundPaths().Add(path);
            return;
        }

        path = System.IO.Path.Combine(path, this._pattern[0]);
        this._pattern.RemoveAt(0);

        FileAttributes _attribute = File.GetAttributes(path);

        if ((_attribute & FileAttributes.Directory) == FileAttributes.Directory)
        {
            this.GetFile(path);
            return;
        }

        string ext = Path.GetExtension(path).ToLowerInvariant();

        if (ArchiveExtensions.Contains(ext))
        {
            // Cutting at the last dot drops only the final extension: "pkg.tar.gz" unpacks into
            // "pkg.tar".
            string outputPath = path.Substring(0, path.LastIndexOf('.'));

            if (!Directory.Exists(outputPath))
            {
                RunExtractor(path, outputPath);
            }
            path = outputPath;
        }

        this.GetFile(path);
    }

    /// <summary>
    /// Works over the recursive file list taken at entry. Each archive is unpacked beside itself,
    /// and a recursive call scans the new folder because it did not exist when the list was taken.
    /// A failure on one archive is recorded and the scan moves on.
    /// </summary>
    private void ExtractArcieveFromDir(string path)
    {
        List<FileInfo> _files = new DirectoryInfo(path).GetFiles("*.*", SearchOption.AllDirectories).ToList();

        foreach (FileInfo _file in _files)
        {
            if (ArchiveExtensions.Contains(_file.Extension.ToLowerInvariant()))
            {
                try
                {
                    string outputPath = _file.FullName.Substring(0, _file.FullName.LastIndexOf('.'));

                    if (!Directory.Exists(outputPath))
                    {
                        Directory.CreateDirectory(outputPath);
                        System.Text.StringBuilder _shortPath = new System.Text.StringBuilder(outputPath);
                        // The buffer starts as the long path with room for its length plus one.
                        // When the call reports a nonzero length, the buffer's text replaces
                        // outputPath for 7z and for the recursive scan, so hits found there keep
                        // that form.
                        int _lengthOfShort = SizeFormatter.GetShortPathName(outputPath, _shortPath, outputPath.Length + 1);
                        if (_lengthOfShort != 0)
                            outputPath = _shortPath.ToString();
                        RunExtractor(_file.FullName, outputPath);

                        ExtractArcieveFromDir(outputPath);
                    }
                }
                catch (Exception e)
                {
                    this._lstErrors.Add(e.Message);
                }
            }
            // Every file, archive or not, is compared by name with _fileName ignoring case; a path
            // already in the list is not added again.
            if (string.Compare(_file.Name, this._fileName, true) == 0)
            {
                if (!this._lstFiles.Contains(_file.FullName))
                    this._lstFiles.Add(_file.FullName);
            }

            // Every listed file ends up with Normal attributes, so unpacked files are not left
            // read-only.
            File.SetAttributes(_file.FullName, FileAttributes.Normal);
        }
    }

    public string GetArchivePath()
    {
        return _path;
    }

    public List<string> GetFoundPaths()
    {
        return _lstFiles;
    }

    public List<string> GetErrors()
    {
        return _lstErrors;
    }
}
