using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Turns a file's shell icon into a base64 PNG string, the form the UI's Base64ImageConverter
/// reads back into an image.
/// </summary>
public static class IconEncoder
{
    /// <summary>
    /// Base64 of the PNG form of the icon associated with the file (environment variables in the
    /// path are expanded first). Returns null when the file is missing or has no readable icon, so
    /// callers show no image.
    /// </summary>
    public static string EncodeFileIcon(string filePath)
    {
        try
        {
            string path = Environment.ExpandEnvironmentVariables(filePath);
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            {
                if (icon == null)
                {
                    return null;
                }
                using (Bitmap bitmap = icon.ToBitmap())
                {
                    return EncodeBitmap(bitmap);
                }
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Base64 of the PNG form of the bitmap (null for no bitmap).</summary>
    public static string EncodeBitmap(Bitmap bitmap)
    {
        if (bitmap == null)
        {
            return null;
        }
        using (MemoryStream stream = new MemoryStream())
        {
            bitmap.Save(stream, ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
    }
}
