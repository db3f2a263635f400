using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Draws the number of threats left (last scan's errors not cleaned or excluded) as a badge on
/// the tray icon; with none left the icon stays as it is.
/// </summary>
public sealed class IconRenderer
{
    private readonly int count;
    private readonly NotifyIcon trayIcon;

    public IconRenderer(int count, ref NotifyIcon trayIcon)
    {
        this.count = count;
        this.trayIcon = trayIcon;
    }

    /// <summary>The flag's use is not in the sources (the one caller passes false).</summary>
    public void Render(bool flag)
    {
        if (this.count <= 0 || this.trayIcon == null || this.trayIcon.Icon == null)
            return;
        using (Bitmap bitmap = this.trayIcon.Icon.ToBitmap())
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, bitmap.Height / 2, FontStyle.Bold, GraphicsUnit.Pixel))
        {
            int size = bitmap.Width / 2 + 2;
            graphics.FillEllipse(Brushes.Red, bitmap.Width - size, 0, size, size);
            graphics.DrawString(this.count.ToString(), font, Brushes.White, bitmap.Width - size + 1, 0);
            this.trayIcon.Icon = Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
