using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The About window DialogNotifier shows; its view model is AboutUsViewModel.
    /// </summary>
    public partial class AboutUsWindow : Window
    {
        public AboutUsWindow()
        {
            this.InitializeComponent();
        }
    }
}
