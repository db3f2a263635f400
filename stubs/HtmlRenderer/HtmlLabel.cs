// Stand-in for HtmlRenderer.WPF's HtmlLabel (TheArtOfDev.HtmlRenderer.WPF), which no package
// source here serves: shows the text it is given as plain text, without rendering the HTML.
namespace TheArtOfDev.HtmlRenderer.WPF
{
    public class HtmlLabel : System.Windows.Controls.TextBlock
    {
    }
}
