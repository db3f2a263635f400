using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>The offer dialog DialogNotifier.ShowOfferAppDialog shows for an offered app.</summary>
    public sealed class OfferApp : Window
    {
        public OfferApp(ActDisplayModel offer, string title, bool modal)
        {
            this.Title = title;
            this.DataContext = offer;
        }

        /// <summary>True once the user has accepted the offer.</summary>
        public bool DialogMessageResult { get; set; }
    }
}
