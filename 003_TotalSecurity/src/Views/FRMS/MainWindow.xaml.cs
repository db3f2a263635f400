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
            // The window's load starts the view model's start work (tray icon, timers, first start).
            this.Loaded += delegate { viewModel.WindowLoadCompleted(); };
        }

        /// <summary>
        /// The window's handle takes the device messages; a device's arrival (WM_DEVICECHANGE,
        /// DBT_DEVICEARRIVAL) runs the USB detection.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            MainWindowViewModel viewModel = (MainWindowViewModel)this.DataContext;
            System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            viewModel.RegisterUsbDevices(source.Handle);
            source.AddHook(delegate (System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
            {
                if (msg == 0x219 && wParam.ToInt32() == 0x8000 && !viewModel.UsbDetectionWorker.IsBusy)
                    viewModel.UsbDetectionWorker.RunWorkerAsync();
                return System.IntPtr.Zero;
            });
        }
    }
}
