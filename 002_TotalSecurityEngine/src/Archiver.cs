/*
 * Packs files into, and unpacks them from, two archive kinds: a custom stream of length-prefixed
 * entries wrapped in GZip, and zip files built with SharpZipLib that can carry a password. On the
 * GZip side, CompressFile and CompressDirectory feed WriteEntry, while DecompressToDirectory and
 * DecompressToFile call a ReadEntry method in a loop until a header read comes up short. Each zip
 * method opens, processes and closes its own archive, and most report failure by logging and
 * returning false rather than throwing. Both sides use IsInsideFolder to skip entries whose names
 * resolve outside the destination folder.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Holds no state; every method apart from the empty constructor is static, so callers use the type
/// directly.
/// </summary>
public sealed class Archiver
{
    /// <summary>
    /// Receives the stored or relative entry name just before that entry is written or its payload
    /// is read, so it can drive progress display.
    /// </summary>
    public delegate void ProgressCallback(string fileName);

    public Archiver()
    {
        // Do nothing.
    }

    /// <summary>
    /// Writes a GZip archive holding exactly one entry, placed in the same directory as the source;
    /// the entry keeps fileName as given, so a relative subpath is stored and later recreated by
    /// DecompressToDirectory.
    /// </summary>
    internal static void CompressFile(string directoryPath, string fileName, String archiveName)
    {
        var archivePath = Path.Combine(directoryPath, archiveName);
        using (var compressedFileStream = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
            {
                WriteEntry(directoryPath, fileName, compressionStream);
            }
        }
    }

    /// <summary>
    /// Entry layout is a 4-byte name length counted in chars, then each char as 2 bytes, then a
    /// 4-byte payload length and the payload; BitConverter uses the machine byte order. For "a.txt"
    /// that is 4 + 10 bytes of name, then 4 bytes of length, then the data.
    /// </summary>
    private static void WriteEntry(string directoryPath, string fileName, GZipStream archive)
    {
        var encoding = fileName.ToCharArray();
        archive.Write(BitConverter.GetBytes(encoding.Length), 0, 4);
        foreach (var c in encoding)
            archive.Write(BitConverter.GetBytes(c), 0, 2);

        // The whole file is read into memory, so its length must fit the 4-byte signed length
        // written next.
        var bytes = RegionCatalog.Helper.ReadFileBytes(Path.Combine(directoryPath, fileName));
        archive.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
        archive.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Returns false only when the leading 4-byte read comes up short, which the decompress loops
    /// treat as the end of the archive; otherwise it consumes one full entry and returns true.
    /// </summary>
    private static bool ReadEntryToDirectory(string directoryPath, GZipStream compressionStream, ProgressCallback progressCallback)
    {
        var sizeBytes = new byte[4];
        var count = compressionStream.Read(sizeBytes, 0, 4);
        if (count < 4)
            return false;

        // A zero or negative count skips the name loop and yields an empty name.
        var nameSize = BitConverter.ToInt32(sizeBytes, 0);

        var nameBytes = new byte[2];
        var nameBuilder = new StringBuilder();
        for (var i = 0; i < nameSize; i++)
        {
            ReadFully(compressionStream, nameBytes);

            var nameChar = BitConverter.ToChar(nameBytes, 0);
            nameBuilder.Append(nameChar);
        }

        var fileName = nameBuilder.ToString();

        if (progressCallback != null)
            progressCallback(fileName);

        // The payload is always read before the path is checked, so that a skipped entry still
        // moves the stream to the start of the next entry.
        sizeBytes = new byte[4];
        ReadFully(compressionStream, sizeBytes);
        var fileSize = BitConverter.ToInt32(sizeBytes, 0);

        // A negative stored length makes this allocation throw an OverflowException.
        var buffer = new byte[fileSize];
        ReadFully(compressionStream, buffer);

        var filePath = Path.Combine(directoryPath, fileName);
        // Entries that resolve outside the target folder are dropped, but true is still returned
        // so the loop goes on to the next entry.
        if (!IsInsideFolder(directoryPath, filePath))
            return true;

        var directory = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);

        using (var outputStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outputStream.Write(buffer, 0, fileSize);
        }

        return true;
    }

    /// <summary>
    /// Resolves both paths to full form and compares them case-insensitively by prefix. The
    /// trailing separator keeps a folder such as C:\out from matching C:\outside\x.bin, and an
    /// empty folder means the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            basePath += Path.DirectorySeparatorChar;

        var fullPath = Path.GetFullPath(filePath);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Loops because a decompression stream may return fewer bytes than asked for. If the stream
    /// ends first, the rest of the buffer keeps its prior contents and no error is raised.
    /// </summary>
    private static void ReadFully(Stream stream, byte[] buffer)
    {
        var offset = 0;
        while (offset < buffer.Length)
        {
            var read = stream.Read(buffer, offset, buffer.Length - offset);
            if (read == 0)
                break;
            offset += read;
        }
    }

    /// <summary>
    /// Same entry format as ReadEntryToDirectory, but the stored name is only passed to the
    /// callback; every entry's payload is written to the single fileName with no folder check.
    /// </summary>
    private static bool ReadEntryToFile(string fileName, GZipStream compressionStream, ProgressCallback progressCallback)
    {
        var sizeBytes = new byte[4];
        var count = compressionStream.Read(sizeBytes, 0, 4);
        if (count < 4)
            return false;

        var nameSize = BitConverter.ToInt32(sizeBytes, 0);

        var nameBytes = new byte[2];
        var nameBuilder = new StringBuilder();
        for (var i = 0; i < nameSize; i++)
        {
            ReadFully(compressionStream, nameBytes);

            var nameChar = BitConverter.ToChar(nameBytes, 0);
            nameBuilder.Append(nameChar);
        }

        var name = nameBuilder.ToString();

        if (progressCallback != null)
            progressCallback(name);

        sizeBytes = new byte[4];
        ReadFully(compressionStream, sizeBytes);
        var fileSize = BitConverter.ToInt32(sizeBytes, 0);

        var buffer = new byte[fileSize];
        ReadFully(compressionStream, buffer);
        var dir = Path.GetDirectoryName(fileName);
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        // FileMode.Create truncates on every call, so after DecompressToFile finishes the file
        // holds the last entry's payload.
        using (var outputStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outputStream.Write(buffer, 0, fileSize);
        }

        return true;
    }

    /// <summary>
    /// Walks the tree recursively and stores each file under its path relative to the source
    /// directory.
    /// </summary>
    internal static void CompressDirectory(string sourceDirectoryPath, string destinationFilePath, ProgressCallback progressCallback)
    {
        var fileNames = Directory.GetFiles(sourceDirectoryPath, "*.*", SearchOption.AllDirectories);

        // Skips the source path plus one separator. For C:\data or C:\data\, the file
        // C:\data\sub\x.bin becomes sub\x.bin, and WriteEntry then joins it back onto the source
        // path to read it.
        var pathLength = sourceDirectoryPath[sourceDirectoryPath.Length - 1] == Path.DirectorySeparatorChar ? sourceDirectoryPath.Length : sourceDirectoryPath.Length + 1;
        using (FileStream stream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream archive = new GZipStream(stream, CompressionMode.Compress))
            {
                foreach (var filePath in fileNames)
                {
                    var relativeFilePath = filePath.Substring(pathLength);

                    if (progressCallback != null)
                        progressCallback(relativeFilePath);

                    WriteEntry(sourceDirectoryPath, relativeFilePath, archive);
                }
            }
        }
    }

    /// <summary>
    /// The loop variable holds ReadEntryToDirectory's result, so it stays true while entries are
    /// read and turns false at the end of the data.
    /// </summary>
    internal static void DecompressToDirectory(string archivePath, string directoryPath, ProgressCallback progressCallback)
    {
        using (FileStream archiveStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            bool isStreamClosed = false;

            // leaveOpen is true, but the outer using still disposes the file stream right after
            // the GZip stream.
            using (GZipStream compressionStream = new GZipStream(archiveStream, CompressionMode.Decompress, true))
            {
                do
                {
                    isStreamClosed = ReadEntryToDirectory(directoryPath, compressionStream, progressCallback);
                } while (isStreamClosed);
            }
        }
    }

    /// <summary>
    /// Runs the same read loop, but each entry overwrites fileName in turn.
    /// </summary>
    internal static void DecompressToFile(string archivePath, string fileName, ProgressCallback progressCallback)
    {
        using (FileStream archiveStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            bool isStreamClosed = false;

            using (GZipStream compressionStream = new GZipStream(archiveStream, CompressionMode.Decompress, true))
            {
                do
                {
                    isStreamClosed = ReadEntryToFile(fileName, compressionStream, progressCallback);
                } while (isStreamClosed);
            }
        }
    }

    /// <summary>
    /// Only files directly inside the folder are added, because GetFiles is called without a
    /// recursive search option. Each entry takes the bare file name and the current time.
    /// </summary>
    internal static bool ZipDirectoryWithPassword(string directoryPath, string password, string outputFilePath)
    {
        bool Result = true;
        try
        {

            string[] filenames = Directory.GetFiles(directoryPath);

            if (string.IsNullOrEmpty(outputFilePath))    // if output file is empty
                outputFilePath = directoryPath + ".zip";    // if file path is not entered by user then it will take backup with same directory name followd by .zip extension

            using (ZipOutputStream OutputStream = new ZipOutputStream(File.Create(outputFilePath)))
            {
                OutputStream.Password = password;
                OutputStream.SetLevel(9);  // for highest compression

                foreach (string file in filenames) // looping through all files in directory
                {
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));     // taking file name
                    entry.DateTime = DateTime.Now;

                    OutputStream.PutNextEntry(entry);                   // adding file to zip output stream

                    byte[] buffer = RegionCatalog.Helper.ReadFileBytes(file);              // Reading file and converting it into byte array. Files larger than 2 GB cannot be zipped
                    OutputStream.Write(buffer, 0, buffer.Length);       // writing byte array to zip output stream

                }

                OutputStream.Finish();      // Finishing zip output stream
                OutputStream.Close();       // Closing zip output stream
            }
        }
        catch (Exception ex)
        {
            Result = false;
            RegionCatalog.Logger.LogError("cGzipCompression|CompressDirectoryWithPassword|", ex);
        }

        return Result;
    }

    /// <summary>
    /// Zips one file at compression level 2 under its bare name, then deletes the source file, so
    /// the original is left in place whenever any earlier step throws.
    /// </summary>
    internal static bool ZipFileWithPassword(string filePath, string outputFilePath, string password)
    {
        bool Result = true;
        try
        {

            using (ZipOutputStream OutputStream = new ZipOutputStream(File.Create(outputFilePath)))
            {
                OutputStream.Password = password;
                OutputStream.SetLevel(2);

                byte[] buffer = new byte[4096];

                ZipEntry entry = new ZipEntry(Path.GetFileName(filePath));     // taking file name
                entry.DateTime = DateTime.Now;

                //adding file to zip output stream
                OutputStream.PutNextEntry(entry);

                using (FileStream fs = File.OpenRead(filePath))
                {
                    int sourceBytes;

                    // Copies in 4 KB chunks; the last pass writes zero bytes, which ends the loop.
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        OutputStream.Write(buffer, 0, sourceBytes);
                    }
                    while (sourceBytes > 0);
                }

                OutputStream.Finish();      // Finishing zip output stream
                OutputStream.Close();       // Closing zip output stream

                // Reached only after the zip stream is finished and closed without error.
                File.Delete(filePath);
            }

        }
        catch (Exception ex)
        {
            Result = false;
            RegionCatalog.Logger.LogError("cGzipCompression|CompressDirectoryWithPassword|", ex);
        }
        return Result;
    }

    /// <summary>
    /// Extracts file entries under destinationFolder with the given password. Entries that resolve
    /// outside the folder are skipped without counting as failures, while errors opening or reading
    /// the archive itself fall to the outer catch and return false.
    /// </summary>
    internal static bool ExtractZipFile(string zipPath, string destinationFolder, string password)
    {
        // An entry that fails is logged and the rest are still extracted, but the result is false.
        bool entryFailed = false;
        // Extracting Zip File with password and files
        try
        {
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            using (FileStream fs = File.OpenRead(zipPath))
            {
                using (ZipFile zf = new ZipFile(fs))
                {
                    zf.Password = password;     // Password to be set for extraction

                    foreach (ZipEntry zipEntry in zf)
                    {
                        if (!zipEntry.IsFile)           // Ignore directories
                            continue;


                        try
                        {
                            String entryFileName = zipEntry.Name;

                            byte[] buffer = new byte[4096];
                            Stream zipStream = zf.GetInputStream(zipEntry);

                            String fullZipToPath = Path.Combine(destinationFolder, entryFileName);
                            if (!IsInsideFolder(destinationFolder, fullZipToPath))
                                continue;

                            Directory.CreateDirectory(Path.GetDirectoryName(fullZipToPath));

                            using (FileStream streamWriter = File.Create(fullZipToPath))
                            {
                                StreamUtils.Copy(zipStream, streamWriter, buffer);
                            }
                        }
                        catch (Exception ex)
                        {
                            entryFailed = true;
                            RegionCatalog.Logger.LogError("cGzipCompression|ExtractZipFile|in foreach loop|" + zipPath, ex);
                        }
                    }
                }
            }

            return !entryFailed;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cGzipCompression|ExtractZipFile|" + zipPath, ex);
            return false;
        }
    }

    /// <summary>
    /// Same as ExtractZipFile, but a disk-full IOException stops extraction. It sets the flag,
    /// which is only ever set to true and never cleared, so the caller should start it false.
    /// </summary>
    internal static bool ExtractZipFileReportingFull(string zipPath, string destinationFolder, string password, ref bool isNotEnaughSpace)
    {
        // An entry that fails is logged and the rest are still extracted, but the result is false.
        bool entryFailed = false;
        // Extracting Zip File with password and files
        try
        {
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            using (FileStream fs = File.OpenRead(zipPath))
            {
                using (ZipFile zf = new ZipFile(fs))
                {
                    zf.Password = password;     // Password to be set for extraction

                    foreach (ZipEntry zipEntry in zf)
                    {
                        if (!zipEntry.IsFile)           // Ignore directories
                            continue;

                        try
                        {
                            String entryFileName = zipEntry.Name;

                            byte[] buffer = new byte[4096];
                            Stream zipStream = zf.GetInputStream(zipEntry);

                            String fullZipToPath = Path.Combine(destinationFolder, entryFileName);
                            if (!IsInsideFolder(destinationFolder, fullZipToPath))
                                continue;

                            Directory.CreateDirectory(Path.GetDirectoryName(fullZipToPath));

                            using (FileStream streamWriter = File.Create(fullZipToPath))
                            {
                                StreamUtils.Copy(zipStream, streamWriter, buffer);
                            }
                        }
                        catch (IOException ex)
                        {
                            // Any other IO error fails the whole extraction in the outer catch.
                            if (ex.Message.ToLower().Contains("not enough space"))
                                isNotEnaughSpace = true;
                            else
                                throw;

                            // Leaves the entry loop, so later entries are not extracted and the
                            // method can still return true; the caller must check isNotEnaughSpace
                            // to learn the archive was cut short.
                            break;
                        }
                        catch (Exception ex)
                        {
                            entryFailed = true;
                            RegionCatalog.Logger.LogError("cGzipCompression|ExtractZipFile|in foreach loop|" + zipPath, ex);
                        }
                    }
                }
            }

            return !entryFailed;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cGzipCompression|ExtractZipFile|" + zipPath, ex);
            return false;
        }
    }

    /// <summary>
    /// Extracts without a password, and a single try covers the whole loop, so the first failing
    /// entry aborts the rest and returns false.
    /// </summary>
    internal static bool ExtractZipEntries(string zipPath, string destinationFolder, string targetFileName)
    {
        try
        {
            using (FileStream fs = File.OpenRead(zipPath))
            {
                using (ZipFile zf = new ZipFile(fs))
                {
                    foreach (ZipEntry zipEntry in zf)
                    {
                        if (!zipEntry.IsFile)           // Ignore directories
                            continue;


                        String entryFileName = zipEntry.Name;

                        byte[] buffer = new byte[4096];
                        Stream zipStream = zf.GetInputStream(zipEntry);

                        String fullZipToPath = Path.Combine(destinationFolder, entryFileName);

                        // With a target name, every file entry is written to that one path, so the
                        // last entry's content remains; the folder check only applies when no
                        // target name is given.
                        if (!string.IsNullOrEmpty(targetFileName))
                            fullZipToPath = Path.Combine(destinationFolder, targetFileName);
                        else if (!IsInsideFolder(destinationFolder, fullZipToPath))
                            continue;

                        string ddr = Path.GetDirectoryName(fullZipToPath);

                        // GetDirectoryName can return an empty string for a bare file name, and
                        // the guard keeps it from being passed to CreateDirectory.
                        if (ddr.Length > 0)
                        {
                            Directory.CreateDirectory(ddr);
                        }

                        using (FileStream streamWriter = File.Create(fullZipToPath))
                        {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cGzipCompression|ExtractZipFile|", ex);
            return false;
        }
    }

    /// <summary>
    /// Opens an existing zip, adds the file under its bare name and commits. Add must come between
    /// BeginUpdate and CommitUpdate, and Zip64 is switched on before the add so large files can be
    /// recorded.
    /// </summary>
    internal static bool AddFileToZip(string zip, string path, string password)
    {
        bool Result = true;
        ZipFile zipFile = null;

        try
        {
            zipFile = new ZipFile(zip);
            zipFile.Password = password;
            zipFile.BeginUpdate();
            zipFile.UseZip64 = UseZip64.On;
            zipFile.Add(path, Path.GetFileName(path));
            zipFile.CommitUpdate();
            // Marks the archive as owning its underlying stream, so Close also releases the file
            // opened from the path.
            zipFile.IsStreamOwner = true;
            zipFile.Close();

            return Result;
        }
        catch (Exception ex)
        {
            Result = false;
            RegionCatalog.Logger.LogError("cGzipCompression|SecureFile|", ex);

            return Result;
        }
        finally
        {
            if (zipFile != null)
                zipFile = null;
        }

    }

    /// <summary>
    /// Extracts with FastZip and then opens the folder in Explorer, quoting the path so that spaces
    /// survive as one argument. Nothing happens when either argument is null or empty, and any
    /// exception is discarded, so callers get no signal of failure.
    /// </summary>
    public static void ExtractZipAndOpen(string jarfile, string folder)
    {
        string jarFile = jarfile;
        try
        {
            if (!string.IsNullOrEmpty(jarFile) && !string.IsNullOrEmpty(folder))
            {
                try
                {
                    var fz = new FastZip();
                    fz.ExtractZip(jarFile, folder, "");
                    System.Diagnostics.Process.Start("explorer", "\"" + folder + "\"");
                }
                catch (Exception)
                {

                }
                return;
            }
        }
        catch (Exception)
        {
        }
    }
}
