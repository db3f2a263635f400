using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Binary (de)serialisation of [Serializable] objects for registry blobs, MD5 and CRC-64 hashes,
/// and parsing of the date strings the engine builds or reads from its databases.
/// </summary>
public static class BinarySerializer
{
    /// <summary>
    /// Serialises the object graph with the BinaryFormatter. Serialisation errors reach the
    /// caller.
    /// </summary>
    public static byte[] Serialize(object value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, value);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Reads back an object written by Serialize. Malformed data throws to the caller.
    /// </summary>
    public static object Deserialize(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream(data))
        {
            return new BinaryFormatter().Deserialize(stream);
        }
    }

    /// <summary>
    /// MD5 of the file's contents as lower-case hex. A file that is missing or cannot be read
    /// gives an empty string, which matches no published hash.
    /// </summary>
    public static string GetFileMD5Hash(string filePath)
    {
        try
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// File-name-safe name for a path: the MD5 of its UTF-8 text as lower-case hex, so the same
    /// path always gives the same name.
    /// </summary>
    public static string GetHashName(string path)
    {
        using (MD5 md5 = MD5.Create())
        {
            return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
        }
    }

    /// <summary>
    /// CRC-64 (seed 0) of the UTF-8 text, used as a numeric id of a machine key.
    /// </summary>
    public static ulong GetCrc(string text)
    {
        return Crc64Hash.ComputeCrc(0ul, Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// Parses a date read as text from a definition database (for example
    /// "2019-07-12 00:00:00"). Text that is not a date throws FormatException to the caller.
    /// </summary>
    public static DateTime GetPaserDateFromDB(string text)
    {
        return DateTime.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses a month/day/year date such as "07/12/2019" (what "MM/dd/yyy" writes for any
    /// four-digit year; a parse pattern of "yyy" itself would accept three digits only).
    /// </summary>
    public static DateTime StringToDate(string text)
    {
        return DateTime.ParseExact(text, "MM/dd/yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses a date with a 12-hour time such as "07/12/2019 01:30:00 PM" (what
    /// "MM/dd/yyy hh:mm:ss tt" writes in an English culture).
    /// </summary>
    public static DateTime StringTo12HrTime(string text)
    {
        return DateTime.ParseExact(text, "MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses a date and time in the current culture's general form, as DateTimeToString
    /// writes it.
    /// </summary>
    public static DateTime StringToDateTime(string text)
    {
        return DateTime.Parse(text);
    }

    public static string DateTimeToString(DateTime value)
    {
        return value.ToString();
    }

    private static string ToHex(byte[] bytes)
    {
        StringBuilder text = new StringBuilder(bytes.Length * 2);
        foreach (byte b in bytes)
        {
            text.Append(b.ToString("x2"));
        }
        return text.ToString();
    }
}
