using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Projeye ait Zip görevlerini üstlenen sınıF
/// </summary>
public sealed class FileArchiver
{
    // Gelen parametre ileriki metotlarda kullanılmak üzere 
    public delegate void ProgressCallback(string fileName);


    /// <summary>
    /// Nén 1 file bằng GZip
    /// </summary>
    internal static void CompressFileToGzip(string destFile, string zipFile, string entryName)
    {
        String fileName = Path.Combine(destFile, entryName);
        using (FileStream outFile = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream zipOutFile = new GZipStream(outFile, CompressionMode.Compress))
            {
                WriteEntry(destFile, zipFile, zipOutFile);
            }
        }

    }

    /// <summary>
    /// Đọc đủ số byte của bộ đệm từ luồng giải nén, trả về false nếu luồng kết thúc sớm
    /// </summary>
    private static bool ReadFully(GZipStream zipOutFile, byte[] byteData)
    {
        int read = 0;
        while (read < byteData.Length)
        {
            int nBytes = zipOutFile.Read(byteData, read, byteData.Length - read);
            if (nBytes <= 0) { return false; }
            read += nBytes;
        }
        return true;
    }

    /// <summary>
    /// Đọc dữ dữ liệu từ File.gz và giải nén
    /// </summary>
    /// <param name="callback">Hiển thị file đang giải nén</param>
    private static bool CreateEntryFile(string destFile, GZipStream zipOutFile, ProgressCallback callback)
    {
        byte[] byteData = new byte[4];

        //Đọc 4 byte 
        int nBytes = zipOutFile.Read(byteData, 0, 4);
        if (nBytes < 4) { return false; }

        // Đọc chuỗi
        int nameLen = BitConverter.ToInt32(byteData, 0);
        byteData = new byte[2];
        StringBuilder fileName = new StringBuilder();
        for (int i = 0; i < nameLen; i++)
        {
            if (!ReadFully(zipOutFile, byteData)) { return false; }
            char ch = BitConverter.ToChar(byteData, 0);
            fileName.Append(ch);
        }

        // Gọi hàm truyền từ ngoài vào để hiển thị file đang giải nén
        if (callback != null)
        {
            callback(fileName.ToString());
        }

        // Đọc chi tiết file
        byteData = new byte[4];
        if (!ReadFully(zipOutFile, byteData)) { return false; }
        int fileLen = BitConverter.ToInt32(byteData, 0);
        byteData = new byte[fileLen];
        ReadFully(zipOutFile, byteData);

        string outFilePath = GetEntryPath(destFile, fileName.ToString());
        string folderName = Path.GetDirectoryName(outFilePath);
        if (!Directory.Exists(folderName))
        {
            Directory.CreateDirectory(folderName);
        }
        using (FileStream outFile = new FileStream(outFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outFile.Write(byteData, 0, fileLen);
        }
        return true;
    }

    /// <summary>
    /// Đọc dữ liệu từ File.gz và ghi nội dung vào đúng file đích chỉ định
    /// </summary>
    /// <param name="outFilePath">File đích</param>
    /// <param name="callback">Hiển thị file đang giải nén</param>
    private static bool CreateSingleEntryFile(string outFilePath, GZipStream zipOutFile, ProgressCallback callback)
    {
        byte[] byteData = new byte[4];

        //Đọc 4 byte 
        int nBytes = zipOutFile.Read(byteData, 0, 4);
        if (nBytes < 4) { return false; }

        // Đọc chuỗi
        int nameLen = BitConverter.ToInt32(byteData, 0);
        byteData = new byte[2];
        StringBuilder fileName = new StringBuilder();
        for (int i = 0; i < nameLen; i++)
        {
            if (!ReadFully(zipOutFile, byteData)) { return false; }
            char ch = BitConverter.ToChar(byteData, 0);
            fileName.Append(ch);
        }

        // Gọi hàm truyền từ ngoài vào để hiển thị file đang giải nén
        if (callback != null)
        {
            callback(fileName.ToString());
        }

        // Đọc chi tiết file
        byteData = new byte[4];
        if (!ReadFully(zipOutFile, byteData)) { return false; }
        int fileLen = BitConverter.ToInt32(byteData, 0);
        byteData = new byte[fileLen];
        ReadFully(zipOutFile, byteData);

        string folderName = Path.GetDirectoryName(outFilePath);
        if (!Directory.Exists(folderName))
        {
            Directory.CreateDirectory(folderName);
        }
        using (FileStream outFile = new FileStream(outFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            outFile.Write(byteData, 0, fileLen);
        }
        return true;
    }

    /// <summary>
    /// Ghép tên mục với thư mục đích và bảo đảm kết quả nằm trong thư mục đó
    /// </summary>
    private static string GetEntryPath(string baseFolder, string entryName)
    {
        string path = Path.Combine(baseFolder, entryName);
        string root = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(path);
        if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("Entry path is outside the target folder: " + entryName);
        }
        return path;
    }

    /// <summary>
    /// Ghi chuổi TÊN FILE + NỘI DUNG vào file *.GZ
    /// </summary>
    private static void WriteEntry(string destFile, string zipFile, GZipStream zipOutFile)
    {
        char[] chs = zipFile.ToCharArray();
        zipOutFile.Write(BitConverter.GetBytes(chs.Length), 0, 4);
        foreach (char ch in chs)
        {
            zipOutFile.Write(BitConverter.GetBytes(ch), 0, 2);
        }

        byte[] byteData = RegionCatalog.Helper.ReadFile(Path.Combine(destFile, zipFile));
        zipOutFile.Write(BitConverter.GetBytes(byteData.Length), 0, 4);
        zipOutFile.Write(byteData, 0, byteData.Length);
    }

  
    /// <summary>
    /// Đóng gói 1 danh sách File trong 1 thư mục thành File nhị phân
    /// </summary>
    /// <param name="destFile">Đường dẫn ngồn</param>
    /// <param name="zipFile">Tên file đích</param>
    /// <param name="callback">Tham chiếu thực thi</param>
    internal static void CompressDirectoryToGzip(string destFile, string zipFile, ProgressCallback callback)
    {
        string[] files = Directory.GetFiles(destFile, "*.*", SearchOption.AllDirectories);
        int pos = (destFile[destFile.Length - 1] == Path.DirectorySeparatorChar) ? destFile.Length : destFile.Length + 1;

        using (FileStream outFile = new FileStream(zipFile, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (GZipStream zipOutFile = new GZipStream(outFile, CompressionMode.Compress))
            {
                foreach (string file in files)
                {
                    string fileName = file.Substring(pos);

                    // Nếu có hàm gán thì gọi thực thi nó
                    if (callback != null)
                    {
                        callback(fileName);
                    }
                    WriteEntry(destFile, fileName, zipOutFile);
                }
            }
        }
    }

    /// <summary>
    /// Giải nén từ file nhi phân về thủy mục cỉ định
    /// </summary>
    /// <param name="outFilePath">File nguồn</param>
    /// <param name="destFile">Đường dẫn đích</param>
    /// <param name="callback">Tham chiếu thực thi</param>
    internal static void DecompressGzipFile(string outFilePath, string destFile, ProgressCallback callback)
    {
        using (FileStream fileStream = new FileStream(outFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            using (GZipStream zipOutFile = new GZipStream(fileStream, CompressionMode.Decompress, true))
            {
                while (CreateEntryFile(destFile, zipOutFile, callback)) ;
            }
        }
    }

    /// <summary>
    /// Giải nén từ file nhi phân vào file đích chỉ định
    /// </summary>
    /// <param name="sourceFile">File nguồn</param>
    /// <param name="destFile">File đích</param>
    /// <param name="callback">Tham chiếu thực thi</param>
    internal static void ExtractGzipEntries(string sourceFile, string destFile, ProgressCallback callback)
    {
        using (FileStream fileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            using (GZipStream zipOutFile = new GZipStream(fileStream, CompressionMode.Decompress, true))
            {
                while (CreateSingleEntryFile(destFile, zipOutFile, callback)) ;
            }
        }
    }

    /// <summary>
    /// Đóng gói thư mục thành file NHI PHÂN có mật khẩu
    /// </summary>
    /// <param name="folder">Thư mục nguồn</param>
    /// <param name="password">Mặt khẩu tạo</param>
    /// <param name="toCipheredFile">file nhị phân đích</param>
    internal static bool CreateEncryptedZipFromDirectory(string folder, string password, string toCipheredFile)
    {
        bool isOK = true;
        try
        {
           
                string[] filenames = Directory.GetFiles(folder);

                if (String.IsNullOrEmpty(toCipheredFile))
                {
                    toCipheredFile = folder + ".itl";
                }

                using (ZipOutputStream stream = new ZipOutputStream(File.Create(toCipheredFile)))
                {
                    stream.Password = password;
                    stream.SetLevel(9);

                    foreach (string fileName in filenames)
                    {
                        ZipEntry entry = new ZipEntry(Path.GetFileName(fileName));
                        entry.DateTime = DateTime.Now;

                        stream.PutNextEntry(entry);

                        byte[] bt = RegionCatalog.Helper.ReadFile(fileName);
                        stream.Write(bt, 0, bt.Length);
                    }
                    stream.Finish();
                    stream.Close();
                }
            
        }
        catch (Exception er)
        {
            isOK = false;
            RegionCatalog.Logger.LogError("Tạo thư mục nén không thành công", er);
        }
        return isOK;
    }

    /// <summary>
    /// Đóng gói file thành file NHI PHÂN có mật khẩu
    /// </summary>
    /// <param name="sourceFile">File nguồn</param>
    /// <param name="toCipheredFile">file nhị phân đích</param>
    /// <param name="password">Mặt khẩu tạo</param>
    internal static bool ZipFileAndDeleteSource(string sourceFile, string toCipheredFile, string password)
    {
        bool isOK = true;
        try
        {

            using (ZipOutputStream stream = new ZipOutputStream(File.Create(toCipheredFile)))
            {
                stream.Password = password;
                stream.SetLevel(2);

                byte[] buff = new byte[4096];
                ZipEntry entry = new ZipEntry(Path.GetFileName(sourceFile));
                entry.DateTime = DateTime.Now;

                stream.PutNextEntry(entry);

                using (FileStream fs = File.OpenRead(sourceFile))
                {
                    int sourceBytes;
                    do
                    {
                        sourceBytes = fs.Read(buff, 0, buff.Length);
                        stream.Write(buff, 0, sourceBytes);
                    }
                    while (sourceBytes > 0);
                }

                stream.Finish();
                stream.Close();

                // Xóa file nguyên gốc
                File.Delete(sourceFile);
            }

        }
        catch (Exception er)
        {
            isOK = false;
            RegionCatalog.Logger.LogError("Tạo thư mục nén không thành công", er);
        }
        return isOK;
    }

    /// <summary>
    /// Giải nén file có mật khẩu ra file nhị phân
    /// </summary>
    /// <param name="cipheredFile">file nén có mật khẩu</param>
    /// <param name="toFile">thư mục đích</param>
    internal static bool ExtractEncryptedZip(string cipheredFile, string toFile, string password)
    {
        bool isOK;
        // An entry that fails is logged and the rest are still extracted, but the result is false.
        bool entryFailed = false;

        ZipFile zFile = null;
        FileStream fs = null;
        Stream strIn = null;
        try
        {

            if (!Directory.Exists(toFile)) { Directory.CreateDirectory(toFile); }

            fs = File.OpenRead(cipheredFile);
            zFile = new ZipFile(fs);
            zFile.Password = password;
            foreach (ZipEntry zipEntry in zFile)
            {
                try
                {
                    if (!zipEntry.IsFile) { continue; }

                    byte[] buffer = new byte[4096];
                    strIn = zFile.GetInputStream(zipEntry);

                    string saveFileName = GetEntryPath(toFile, zipEntry.Name);

                    using (FileStream streamWriter = File.Create(saveFileName))
                    {
                        StreamUtils.Copy(strIn, streamWriter, buffer);
                    }
                }
                catch (Exception er)
                {
                    entryFailed = true;
                    RegionCatalog.Logger.LogError("Đã không thể giải nén file nhị phân : " + cipheredFile, er);
                }
            }
            isOK = !entryFailed;

        }
        catch (Exception er)
        {
            RegionCatalog.Logger.LogError("Không thể giải nén : " + cipheredFile, er);
            isOK = false;
        }
        finally
        {
            if (zFile != null)
            {
                zFile.IsStreamOwner = true; // Makes close also shut the underlying stream            
                zFile.Close();
            }
        }

        return isOK;
    }

    internal static bool ExtractZipAndFlagAccessFailure(string cipheredFile, string toFile, string password, ref bool isNewerApp)
    {
        bool isOK;
        // An entry that fails is logged and the rest are still extracted, but the result is false.
        bool entryFailed = false;

        ZipFile zFile = null;
        FileStream fs = null;
        Stream strIn = null;
        try
        {

            if (!Directory.Exists(toFile)) { Directory.CreateDirectory(toFile); }

            fs = File.OpenRead(cipheredFile);
            zFile = new ZipFile(fs);
            zFile.Password = password;
            foreach (ZipEntry zipEntry in zFile)
            {
                try
                {
                    if (!zipEntry.IsFile) { continue; }

                    byte[] buffer = new byte[4096];
                    strIn = zFile.GetInputStream(zipEntry);

                    string saveFileName = GetEntryPath(toFile, zipEntry.Name);

                    using (FileStream streamWriter = File.Create(saveFileName))
                    {
                        StreamUtils.Copy(strIn, streamWriter, buffer);
                    }
                }
                catch (IOException er)
                {
                    // Any other IO error fails the whole extraction in the outer catch.
                    if (er.Message.ToLower().Contains("being used")) { isNewerApp = true; }
                    else { throw; }
                    break;
                }
                catch (Exception er)
                {
                    entryFailed = true;
                    RegionCatalog.Logger.LogError("Đã không thể giải nén file nhị phân : " + cipheredFile, er);
                }
            }
            isOK = !entryFailed;

        }
        catch (Exception er)
        {
            RegionCatalog.Logger.LogError("Không thể giải nén : " + cipheredFile, er);
            isOK = false;
        }
        finally
        {
            if (zFile != null)
            {
                zFile.IsStreamOwner = true; // Makes close also shut the underlying stream            
                zFile.Close();
            }
        }

        return isOK;
    }

    /// <summary>
    /// Giải nén hiết tất cả trong file *.itl 
    /// </summary>
    internal static bool ExtractZipToSingleFile(string cipheredFile, string toFile, string outFile)
    {
        bool isOK;

        ZipFile zFile = null;
        FileStream fs = null;
        Stream strIn = null;
        try
        {

            fs = File.OpenRead(cipheredFile);
            zFile = new ZipFile(fs);
            foreach (ZipEntry zipEntry in zFile)
            {
                if (!zipEntry.IsFile) { continue; }

                byte[] buffer = new byte[4096];
                strIn = zFile.GetInputStream(zipEntry);

                string saveFileName;
                if (!String.IsNullOrEmpty(outFile))
                {
                    saveFileName = Path.Combine(toFile, outFile);
                }
                else
                {
                    saveFileName = GetEntryPath(toFile, zipEntry.Name);
                }

                // Tách tên file
                string folder = Path.GetDirectoryName(saveFileName);
                if (folder.Length > 0)
                {
                    Directory.CreateDirectory(folder);
                }

                using (FileStream streamWriter = File.Create(saveFileName))
                {
                    StreamUtils.Copy(strIn, streamWriter, buffer);
                }
            }
            isOK = true;

        }
        catch (Exception er)
        {
            RegionCatalog.Logger.LogError("Không thể giải nén : ", er);
            isOK = false;
        }
        finally
        {
            if (zFile != null)
            {
                zFile.IsStreamOwner = true; // Makes close also shut the underlying stream            
                zFile.Close();
            }
        }

        return isOK;
    }

    /// <summary>
    /// Thêm 1 file vào arury đã tạo từ trước
    /// </summary>
    internal static bool AddFileToZipArchive(string destFile, string resourceFile, string password)
    {
        bool isOK = true;
        ZipFile zFile = null;
        try
        {
            zFile = new ZipFile(destFile);

            zFile.Password = password;
            zFile.BeginUpdate();
            zFile.UseZip64 = UseZip64.On; // forces creaing zip 64

            zFile.Add(resourceFile, Path.GetFileName(resourceFile));
            zFile.CommitUpdate();
            zFile.IsStreamOwner = true; // Makes close also shut the underlying stream
            zFile.Close();
            return isOK;
        }
        catch (Exception er)
        {
            isOK = false;
            RegionCatalog.Logger.LogError("Không thể thêm tập tinh vào tệp", er);
            return isOK;
        }
        finally
        {
            if (zFile != null) { zFile = null; }
        }
    }

    /// <summary>
    /// Mở 1 file nén nằm trong hệ thống
    /// </summary>
    public static void ExtractZipAndOpenFolder(string cipheredFile, string targetFolder)
    {
        string zipFile = cipheredFile;

        try
        {
            if (!string.IsNullOrEmpty(zipFile) && !string.IsNullOrEmpty(targetFolder))
            {
                try
                {
                    FastZip fastZip = new FastZip();
                    fastZip.ExtractZip(zipFile, targetFolder, string.Empty);
                    System.Diagnostics.Process.Start("explorer.exe", targetFolder);
                }
                catch (Exception ex)
                {
                }
            }
        }
        catch (Exception nx)
        {
        }
    }
}
