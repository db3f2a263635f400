/*
 * Shows a splash window that refuses to close until CloseSplash sets the OnClose flag. Callers
 * show it with ShowSplash and dismiss it with CloseSplash, and each UI change goes through
 * DispatcherHelper onto the application dispatcher. When the splash media ends, the window sets
 * AppHost.SplashFinished, asks itself to close and calls every handler registered through
 * AddCloseHandler with true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    public sealed partial class SplashWindow : Window
    {
        /// <summary>
        /// Multicast delegate that AddCloseHandler and RemoveCloseHandler combine into; it is null
        /// while no handler is attached.
        /// </summary>
        private SplashClosingHandler closeHandler;
        /// <summary>
        /// Stays false until CloseSplash runs, and MainWindow_Closing cancels any close while it is
        /// false.
        /// </summary>
        private Boolean OnClose = false;
        public SplashWindow()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainWindow_Closing);
        }

        public void AddCloseHandler(SplashClosingHandler handler)
        {
            closeHandler += handler;
        }

        public void RemoveCloseHandler(SplashClosingHandler handler)
        {
            closeHandler -= handler;
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close is refused while OnClose is false, so only a close that follows CloseSplash
            // actually goes through.
            if (OnClose == false)
                e.Cancel = true;
        }

        private void meSplash_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is set before any other step, so it stays set even if a later step
                // throws and the error is only logged.
                AppHost.SplashFinished = true;
                DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate ()
                {
                    this.Close();
                });

                if (closeHandler != null)
                {
                    closeHandler(true);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|meSplash_MediaEnded|", ex);
            }
        }

        #region Event
        private delegate void SplashSimpleHandler();
        private delegate void SplashMessageHandler(String Message);
        private delegate void SplashMessageDetailHandler(String Message, LoadingInfo Info);
        public delegate void SplashClosingHandler(Boolean Success);
        #endregion

        #region Function
        public void ShowSplash()
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate ()
            {
                loadingText.Text = StringResources.GetString("IDS_LOADING");
                this.Show();
            });
        }
        public void CloseSplash()
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate ()
            {
                // OnClose is set inside the same dispatcher callback, just before Close, so the
                // Closing handler sees true for this call.
                OnClose = true;
                this.Close();
            });
        }
        public void ShowLoadingMessage(String Message)
        {
            // The label is always set to the IDS_LOADING resource string on the dispatcher thread.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate () { loadingText.Text = StringResources.GetString("IDS_LOADING"); });
        }
        public void ShowLoadingMessageDetailed(String Message, LoadingInfo Info)
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate () { loadingText.Text = StringResources.GetString("IDS_LOADING"); });
        }
        #endregion
    }
}
