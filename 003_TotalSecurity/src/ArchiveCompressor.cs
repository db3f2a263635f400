/*
 * Packs files into a custom gzip-compressed stream of records and unpacks them, and separately
 * creates, extends and extracts password-protected zip archives through SharpZipLib. On the gzip
 * side, CompressFile and CompressDirectory write records through WriteEntry, and DecompressArchive
 * and DecompressSingleFile loop over ReadEntry or ReadSingleEntry until a record header can no
 * longer be read. Both sides must agree on the record layout that WriteEntry produces. The zip
 * methods catch their own exceptions, log them through AppHost.ErrorLogger and report the outcome
 * as a bool. ResolveEntryPath is shared by the extractors to keep every extracted path inside the
 * chosen target directory.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

public sealed class ArchiveCompressor
{
    /// <summary>
    /// Receives the relative path of each entry just before that entry is written or read, so
    /// callers can show which file is being processed.
    /// </summary>
    public delegate void ProgressCallback(string p0);

    /// <summary>
    /// Writes one record for directory\relativePath into a new gzip file named archiveName inside
    /// that same directory, replacing any existing file of that name.
    /// </summary>
    internal static void CompressFile(string directory, string relativePath, string archiveName)
    {
        string archivePath = Path.Combine(directory, archiveName);
        using (FileStream fileStream = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress))
            {
                WriteEntry(directory, relativePath, gzipStream);
            }
        }
    }

    /// <summary>
    /// Record layout: a 4-byte int holding the name's char count, then each char as 2 bytes, then a
    /// 4-byte int content length, then the content bytes. For "a\b.txt" with 10 bytes of content
    /// this gives 4 + 14 + 4 + 10 = 32 bytes. BitConverter uses the machine's byte order, and
    /// ReadEntry decodes with the same calls.
    /// </summary>
    private static void WriteEntry(string directory, string relativePath, GZipStream gzipStream)
    {
        byte[] content;
        char[] nameChars = relativePath.ToCharArray();
        // The length written is a count of UTF-16 chars, not bytes, so the reader multiplies by 2
        // implicitly by reading one 2-byte char per iteration.
        gzipStream.Write(BitConverter.GetBytes(nameChars.Length), 0, 4);

        foreach (char nameChar in nameChars)
        {
            gzipStream.Write(BitConverter.GetBytes(nameChar), 0, 2);
        }

        // The whole file is held in memory as one array before it is written, and its length must
        // fit the 4-byte int header that follows.
        content = AppHost.FileHelper.jsq(Path.Combine(directory, relativePath));
        gzipStream.Write(BitConverter.GetBytes(content.Length), 0, 4);
        gzipStream.Write(content, 0, content.Length);
    }

    /// <summary>
    /// Turns an entry name into an absolute path and throws InvalidDataException if it would land
    /// outside baseDirectory. For example, base "C:\out" with entry "..\x.txt" resolves to
    /// "C:\x.txt", which does not start with "C:\out\", so it throws. A null or empty base means
    /// the current directory.
    /// </summary>
    private static string ResolveEntryPath(string baseDirectory, string entryName)
    {
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
        // The trailing separator is added so that a sibling such as "C:\outside" is not accepted
        // as lying under "C:\out". The comparison ignores case.
        string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
        if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("Entry path is outside the target directory: " + entryName);
        }

        return fullPath;
    }

    /// <summary>
    /// Keeps reading until the buffer is full, because a single Stream.Read may return fewer bytes
    /// than asked for. It stops early at end of stream, leaving the rest of the buffer as it was.
    /// </summary>
    private static void ReadFully(Stream stream, byte[] buffer)
    {
        int total = 0;
        while (total < buffer.Length)
        {
            int read = stream.Read(buffer, total, buffer.Length - total);
            if (read <= 0)
            {
                break;
            }

            total += read;
        }
    }

    /// <summary>
    /// Reads one record written by WriteEntry and writes its content under targetDirectory,
    /// creating subfolders as needed. Returns false only when fewer than 4 bytes are available for
    /// the next name length, which ends the caller's loop.
    /// </summary>
    private static bool ReadEntry(string targetDirectory, GZipStream gzipStream, ProgressCallback progress)
    {
        byte[] buffer = new byte[4];
        int index = gzipStream.Read(buffer, 0, 4);
        if (index < 4)
        {
            return false;
        }

        int nameLength = BitConverter.ToInt32(buffer, 0);
        buffer = new byte[2];
        StringBuilder nameBuilder = new StringBuilder();

        for (index = 0; index < nameLength; index++)
        {
            ReadFully(gzipStream, buffer);
            char nameChar = BitConverter.ToChar(buffer, 0);
            nameBuilder.Append(nameChar);
        }

        string relativePath = nameBuilder.ToString();

        if (progress != null)
        {
            // The callback fires after the name is decoded but before the content is read or the
            // file is written.
            progress(relativePath);
        }

        buffer = new byte[4];
        ReadFully(gzipStream, buffer);
        int contentLength = BitConverter.ToInt32(buffer, 0);
        // The buffer size comes straight from the 4-byte header, so a record's content is held in
        // memory as one array.
        buffer = new byte[contentLength];
        ReadFully(gzipStream, buffer);
        // Paths that escape targetDirectory throw here, which propagates out of DecompressArchive
        // because nothing in this class catches it on the gzip side.
        string filePath = ResolveEntryPath(targetDirectory, relativePath);
        string fileDirectory = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(fileDirectory))
        {
            Directory.CreateDirectory(fileDirectory);
        }

        using (FileStream outputStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outputStream.Write(buffer, 0, contentLength);
        }

        return true;
    }

    /// <summary>
    /// Same record parsing as ReadEntry, but every record's content is written to the single path
    /// targetFile. With several records, each one overwrites the previous, so the file ends up
    /// holding the last record's content.
    /// </summary>
    private static bool ReadSingleEntry(string targetFile, GZipStream gzipStream, ProgressCallback progress)
    {
        byte[] buffer = new byte[4];
        int index = gzipStream.Read(buffer, 0, 4);

        if (index < 4)
        {
            return false;
        }

        int nameLength = BitConverter.ToInt32(buffer, 0);
        buffer = new byte[2];
        StringBuilder nameBuilder = new StringBuilder();

        for (index = 0; index < nameLength; index++)
        {
            ReadFully(gzipStream, buffer);
            char nameChar = BitConverter.ToChar(buffer, 0);
            nameBuilder.Append(nameChar);
        }

        string relativePath = nameBuilder.ToString();

        if (progress != null)
        {
            progress(relativePath);
        }

        buffer = new byte[4];
        ReadFully(gzipStream, buffer);
        int contentLength = BitConverter.ToInt32(buffer, 0);
        buffer = new byte[contentLength];
        ReadFully(gzipStream, buffer);
        string fileDirectory = Path.GetDirectoryName(targetFile);
        if (!Directory.Exists(fileDirectory))
        {
            Directory.CreateDirectory(fileDirectory);
        }

        using (FileStream outputStream = new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outputStream.Write(buffer, 0, contentLength);
        }

        return true;
    }

    /// <summary>
    /// Recursively archives every file under sourceDirectory into archivePath, storing each file's
    /// path relative to sourceDirectory. sourceDirectory must be non-empty because its last
    /// character is inspected.
    /// </summary>
    internal static void CompressDirectory(string sourceDirectory, string archivePath, ProgressCallback progress)
    {
        string[] files = Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories);
        // Skips the directory and its separator when cutting relative paths. For example, "C:\src"
        // has length 6, giving 7, so "C:\src\a\b.txt" becomes "a\b.txt". If the path already ends
        // with a separator, its length alone is used.
        int prefixLength = sourceDirectory[sourceDirectory.Length - 1] == Path.DirectorySeparatorChar ? sourceDirectory.Length : sourceDirectory.Length + 1;
        using (FileStream fileStream = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress))
            {
                foreach (string file in files)
                {
                    string relativePath = file.Substring(prefixLength);

                    if (progress != null)
                    {
                        progress(relativePath);
                    }

                    WriteEntry(sourceDirectory, relativePath, gzipStream);
                }
            }
        }
    }

    /// <summary>
    /// Extracts every record under targetDirectory. The empty loop body is intentional, since all
    /// the work happens in ReadEntry.
    /// </summary>
    internal static void DecompressArchive(string archivePath, string targetDirectory, ProgressCallback progress)
    {
        using (FileStream fileStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, true))
            {
                while (ReadEntry(targetDirectory, gzipStream, progress))
                {
                }
            }
        }
    }

    /// <summary>
    /// Extracts the archive's records to one file, so it is suited to archives made by CompressFile
    /// that hold one record.
    /// </summary>
    internal static void DecompressSingleFile(string archivePath, string targetFile, ProgressCallback progress)
    {
        using (FileStream fileStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, true))
            {
                while (ReadSingleEntry(targetFile, gzipStream, progress))
                {
                }
            }
        }
    }

    /// <summary>
    /// Zips only the top-level files of sourceDirectory, not subfolders, at maximum compression
    /// level 9, with each entry named by its file name alone. Any exception is logged and turns the
    /// result into false.
    /// </summary>
    internal static bool ZipDirectoryWithPassword(string sourceDirectory, string password, string zipPath)
    {
        bool success = true;
        try
        {
            string[] files = Directory.GetFiles(sourceDirectory);
            if (string.IsNullOrEmpty(zipPath))
            {
                // Without an explicit destination, "C:\data" is zipped to "C:\data.zip", beside
                // the folder.
                zipPath = sourceDirectory + ".zip";
            }

            ZipOutputStream zipStream;
            using (zipStream = new ZipOutputStream(File.Create(zipPath)))
            {
                zipStream.Password = password;
                zipStream.SetLevel(9);

                foreach (string file in files)
                {
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(entry);
                    byte[] content = AppHost.FileHelper.jsq(file);
                    zipStream.Write(content, 0, content.Length);
                }

                zipStream.Finish();
                zipStream.Close();
            }
        }
        catch (Exception ex)
        {
            success = false;
            AppHost.ErrorLogger.bbh("cGzipCompression|CompressDirectoryWithPassword|", ex);
        }

        return success;
    }

    /// <summary>
    /// Zips one file with compression level 2, streaming it in 4096-byte chunks, and then deletes
    /// the source file. Because the delete is the last step inside the try, any earlier failure
    /// leaves the source file in place and returns false.
    /// </summary>
    internal static bool ZipFileWithPassword(string sourceFile, string zipPath, string password)
    {
        bool success = true;
        try
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipPath)))
            {
                zipStream.Password = password;
                zipStream.SetLevel(2);
                byte[] buffer = new byte[4096];
                ZipEntry entry = new ZipEntry(Path.GetFileName(sourceFile));
                entry.DateTime = DateTime.Now;
                zipStream.PutNextEntry(entry);

                using (FileStream inputStream = File.OpenRead(sourceFile))
                {
                    int read;
                    // The loop also performs a final write of zero bytes when Read reports end of
                    // file, which adds nothing to the entry.
                    do
                    {
                        read = inputStream.Read(buffer, 0, buffer.Length);
                        zipStream.Write(buffer, 0, read);
                    }
                    while (read > 0);
                }

                zipStream.Finish();
                zipStream.Close();
                File.Delete(sourceFile);
            }
        }
        catch (Exception ex)
        {
            success = false;
            AppHost.ErrorLogger.bbh("cGzipCompression|CompressDirectoryWithPassword|", ex);
        }

        return success;
    }

    /// <summary>
    /// Extracts every file entry of a possibly password-protected zip into targetDirectory, keeping
    /// folder structure. A failing entry, including one whose path escapes the target, is logged
    /// and skipped while the others continue. The result is true only if no entry failed and
    /// opening the archive succeeded.
    /// </summary>
    internal static bool ExtractZipArchive(string zipPath, string targetDirectory, string password)
    {
        bool success;
        bool entryFailed = false;
        ZipFile zipFile = null;
        try
        {
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            using (FileStream fileStream = File.OpenRead(zipPath))
            {
                zipFile = new ZipFile(fileStream);
                zipFile.Password = password;

                foreach (ZipEntry entry in zipFile)
                {
                    try
                    {
                        // Directory entries are skipped. Their folders are created on demand from
                        // the paths of the files inside them.
                        if (!entry.IsFile)
                        {
                            continue;
                        }

                        string entryName = entry.Name;
                        byte[] buffer = new byte[4096];
                        Stream entryStream = zipFile.GetInputStream(entry);
                        string outputPath = ResolveEntryPath(targetDirectory, entryName);
                        Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                        using (FileStream outputStream = File.Create(outputPath))
                        {
                            StreamUtils.Copy(entryStream, outputStream, buffer);
                        }
                    }
                    catch (Exception ex)
                    {
                        entryFailed = true;
                        AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|in foreach loop|" + zipPath, ex);
                    }
                }
            }

            success = !entryFailed;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|" + zipPath, ex);
            success = false;
        }
        finally
        {
            if (zipFile != null)
            {
                // Setting IsStreamOwner before Close makes the ZipFile close the underlying
                // FileStream as well. The finally block also runs when opening or iterating the
                // archive threw.
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }
        }

        return success;
    }

    /// <summary>
    /// Like ExtractZipArchive, but per-entry errors do not change the result. An IOException whose
    /// message contains "not enough space", in any case, sets notEnoughSpace and stops extracting
    /// further entries. The flag is only ever set to true here, so the caller must initialise it.
    /// </summary>
    internal static bool ExtractZipWithSpaceCheck(string zipPath, string targetDirectory, string password, ref bool notEnoughSpace)
    {
        bool success;
        ZipFile zipFile = null;
        try
        {
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }
            using (FileStream fileStream = File.OpenRead(zipPath))
            {
                zipFile = new ZipFile(fileStream);
                zipFile.Password = password;

                foreach (ZipEntry entry in zipFile)
                {
                    try
                    {
                        if (!entry.IsFile)
                        {
                            continue;
                        }

                        string entryName = entry.Name;
                        byte[] buffer = new byte[4096];
                        Stream entryStream = zipFile.GetInputStream(entry);
                        string outputPath = ResolveEntryPath(targetDirectory, entryName);
                        Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                        using (FileStream outputStream = File.Create(outputPath))
                        {
                            StreamUtils.Copy(entryStream, outputStream, buffer);
                        }
                    }
                    catch (IOException io)
                    {
                        AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|in foreach loop|" + zipPath, io);
                        if (io.Message.ToLower().Contains("not enough space"))
                        {
                            notEnoughSpace = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|in foreach loop|" + zipPath, ex);
                    }
                }
            }

            // This is reached even after a per-entry failure or a stop for lack of space, so true
            // only means the archive itself could be opened and iterated.
            success = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|" + zipPath, ex);
            success = false;
        }
        finally
        {
            if (zipFile != null)
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }
        }

        return success;
    }

    /// <summary>
    /// Extracts file entries without applying a password. When targetFileName is given, every file
    /// entry is written to targetDirectory\targetFileName, so the last entry wins. Otherwise
    /// entries keep their relative paths, checked by ResolveEntryPath. Any exception aborts the
    /// whole extraction and returns false.
    /// </summary>
    internal static bool ExtractZipFlattened(string zipPath, string targetDirectory, string targetFileName)
    {
        bool success;
        ZipFile zipFile = null;
        try
        {
            using (FileStream fileStream = File.OpenRead(zipPath))
            {
                zipFile = new ZipFile(fileStream);
                foreach (ZipEntry entry in zipFile)
                {
                    if (entry.IsFile)
                    {
                        string entryName = entry.Name;
                        byte[] buffer = new byte[4096];
                        Stream entryStream = zipFile.GetInputStream(entry);
                        string outputPath;
                        if (!string.IsNullOrEmpty(targetFileName))
                        {
                            outputPath = Path.Combine(targetDirectory, targetFileName);
                        }
                        else
                        {
                            outputPath = ResolveEntryPath(targetDirectory, entryName);
                        }

                        string outputDirectory = Path.GetDirectoryName(outputPath);
                        // GetDirectoryName yields an empty string for a bare file name, such as
                        // when targetDirectory is empty, and Directory.CreateDirectory would
                        // reject that.
                        if (outputDirectory.Length > 0)
                        {
                            Directory.CreateDirectory(outputDirectory);
                        }

                        using (FileStream outputStream = File.Create(outputPath))
                        {
                            StreamUtils.Copy(entryStream, outputStream, buffer);
                        }
                    }
                }
            }

            success = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cGzipCompression|ExtractZipFile|", ex);
            success = false;
        }
        finally
        {
            if (zipFile != null)
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }
        }

        return success;
    }

    /// <summary>
    /// Adds filePath to an existing zip as a root-level entry named by its file name, with Zip64
    /// forced on. The change is written only by CommitUpdate.
    /// </summary>
    internal static bool AddFileToZipArchive(string zipPath, string filePath, string password)
    {
        ZipFile zipFile = null;
        bool success = true;
        try
        {
            zipFile = new ZipFile(zipPath);
            zipFile.Password = password;
            zipFile.BeginUpdate();
            zipFile.UseZip64 = UseZip64.On;
            zipFile.Add(filePath, Path.GetFileName(filePath));
            zipFile.CommitUpdate();
            zipFile.IsStreamOwner = true;
            zipFile.Close();
            return success;
        }
        catch (Exception ex)
        {
            success = false;
            AppHost.ErrorLogger.bbh("cGzipCompression|SecureFile|", ex);
            return success;
        }
    }

    /// <summary>
    /// Extracts the archive with FastZip into destinationFolder, then opens that folder in
    /// Explorer. The folder path is quoted so it survives spaces. Null or empty arguments do
    /// nothing, and every exception is swallowed without logging.
    /// </summary>
    public static void ExtractJarFile(string jarPath, string destinationFolder)
    {
        string zipPath = jarPath;
        try
        {
            if (!string.IsNullOrEmpty(zipPath) && !string.IsNullOrEmpty(destinationFolder))
            {
                try
                {
                    FastZip fastZip = new FastZip();
                    fastZip.ExtractZip(zipPath, destinationFolder, "");
                    Process.Start("explorer", "\"" + destinationFolder + "\"");
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
