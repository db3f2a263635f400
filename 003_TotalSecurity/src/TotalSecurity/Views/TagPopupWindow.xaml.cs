using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The tray pop-up listing the applications the firewall has just managed; its view model is
    /// TagPopupModel.
    /// </summary>
    public partial class TagPopupWindow : Window
    {
        public TagPopupWindow()
        {
            this.InitializeComponent();
        }
    }
}
