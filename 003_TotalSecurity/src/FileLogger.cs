/*
 * Appends timestamped lines to one log file and trims the file before each write once it exceeds
 * 1,048,576 bytes. SetLogFilePath must be called first, because WriteLog and ChangeLog use the
 * stored full path.
 */
using System;
using System.IO;

public static class FileLogger
{
    private static string m_sPath;
    private static int m_iMaxBackupSize = 0x100000;

    public static void SetLogFilePath(string Path)
    {
        FileInfo info = new FileInfo(Path);
        m_sPath = info.FullName;
    }

    public static void WriteLog(string Message)
    {
        ChangeLog();
        StreamWriter writer = new StreamWriter(m_sPath, true);
        // The prefix is local time as yyyy/MM/dd HH:mm:ss followed by a space.
        string str = string.Format("{0:yyyy}/{0:MM}/{0:dd} {0:HH}:{0:mm}:{0:ss} ", DateTime.Now);
        writer.Write(str);
        writer.WriteLine(Message);
        writer.Close();
    }

    private static void ChangeLog()
    {
        int offset;
        FileStream stream;
        int count;
        byte[] buffer;
        long position;
        FileInfo info = new FileInfo(m_sPath);
        if (!info.Exists || (info.Length <= m_iMaxBackupSize))
        {
            return;
        }
        stream = new FileStream(m_sPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        // Keeps the last three quarters of the file. A 1,200,000-byte file is read from 300,000
        // and keeps up to 900,000 bytes, starting after the first newline so no partial line
        // remains. If no newline is found, offset passes count and all 900,000 bytes are kept.
        position = stream.Length / 4L;
        count = (int) (stream.Length - position);
        buffer = new byte[count];
        stream.Seek(position, SeekOrigin.Begin);
        stream.Read(buffer, 0, count);
        for (offset = 0; (offset < count) && (buffer[offset] != 10); offset++)
        {
        }
        offset++;
        if (offset >= count)
        {
            offset = 0;
        }
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Write(buffer, offset, count - offset);
        stream.SetLength(count - offset);
        stream.Close();
    }
}
