using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The pop-up the action center shows once an offer's setup is downloaded
    /// (UpgradeManager.SelectedOffer); its own content is not in the sources.
    /// </summary>
    public sealed class PopupDownload : Window
    {
        public PopupDownload()
        {
            this.DataContext = UpgradeManager.SelectedOffer;
            if (UpgradeManager.SelectedOffer != null)
            {
                this.Title = UpgradeManager.SelectedOffer.SAppName;
            }
        }
    }
}
