using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window App.xaml starts: it registers itself as App.mainWindow and shows the
    /// MainWindowViewModel's screens.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            App.mainWindow = this;
            MainWindowViewModel viewModel = new MainWindowViewModel();
            // The settings panel the view model opens (width 210) and closes (width 0).
            viewModel.SettingsGrid = this.grdSettings;
            this.DataContext = viewModel;
        }
    }
}
