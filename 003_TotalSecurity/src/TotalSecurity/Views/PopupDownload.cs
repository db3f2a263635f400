using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The pop-up the action center shows once an offer's setup is downloaded
    /// (CustomDbStore.SelectedOffer); its own content is not in the sources.
    /// </summary>
    public sealed class PopupDownload : Window
    {
        public PopupDownload()
        {
            this.DataContext = CustomDbStore.SelectedOffer;
            if (CustomDbStore.SelectedOffer != null)
            {
                this.Title = CustomDbStore.SelectedOffer.SAppName;
            }
        }
    }
}
