using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;
using System.Windows.Threading;


namespace TotalSecurity.Views
{
    /// <summary>
    /// View model behind the scan result screen. It holds the infected item list and the tree
    /// items, and it hands the loading of the last scan result to the main window's view model.
    /// </summary>
    public sealed class ScanResultViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
         #region Variables

        Boolean _IsnoitemFounds = false;
        BackgroundWorker bgLoadResult;
        ObservableCollection<cInfectedItemData> _lstItems;
        ScanResultModel _oScanResult;
        List<TreeView_Model> _Items;

        #endregion

        #region Constructor
        public ScanResultViewModel()
        {
            bgLoadResult = new BackgroundWorker();
            bgLoadResult.DoWork += new DoWorkEventHandler(bgLoadResult_DoWork);
            bgLoadResult.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgLoadResult_DoWork);
            lstItems = new ObservableCollection<cInfectedItemData>();
            oScanResultModel = new ScanResultModel();
            Items = new List<TreeView_Model>();
        }
        #endregion 
        #region Properties

        public Boolean IsNoItemFound
        {
            get
            {
                return _IsnoitemFounds;
            }
            set
            {
                _IsnoitemFounds = value;
                OnPropertyChanged("IsNoItemFound");
            }
        }

        /// <summary>
        /// Each read returns a new command object.
        /// </summary>
        public ICommand StopScanCommand
        {
           get
            {
                return new DelegateCommand(StopScan);
            }
        }


        public ICommand BackButtonCommand
        {
           get
            {
                return new DelegateCommand(GoBack);
            }
        }
      
        public ScanResultModel oScanResultModel
        {
            get
            {
                return _oScanResult;
            }
            set
            {
                _oScanResult = value;
            }
        }


        /// <summary>
        /// Gets or sets the lst items.
        /// </summary>
        /// <value>
        /// The lst items.
        /// </value>
        public ObservableCollection<cInfectedItemData> lstItems
        {
            get
            {
                return _lstItems;
            }
            set
            {
                _lstItems = value;
                OnPropertyChanged("lstItems");
            }
        }


        /// <summary>
        /// The setter is private and this class sets it only in the constructor, so bound views
        /// keep the same list instance.
        /// </summary>
        public List<TreeView_Model> Items
        {
            get
            {
                return _Items;
            }
            private set
            {
                _Items = value;
            }
        }
#endregion

        #region Dowork Method

        /// <summary>
        /// DoWork runs on a thread-pool thread. App.mainWindow and its DataContext are UI objects,
        /// so the load is sent to the UI dispatcher. Exceptions are logged and not rethrown, so
        /// RunWorkerCompleted gets no error.
        /// </summary>
        void bgLoadResult_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, () =>
                {
                    ((MainWindowViewModel)((FrameworkElement)App.mainWindow).DataContext).LoadLastScanResult();
                });
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanResultViewModel|bgLoadResult_DoWork|", ex);
            }
        }

        void bgLoadResult_DoWork(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        #endregion

        #region Commands

        /// <summary>
        /// Starts a load only when the worker is idle, so a call made while a load is running is
        /// ignored. RunWorkerAsync would throw InvalidOperationException on a busy worker.
        /// </summary>
        internal void LoadScanResult()
        {
            try
            {
                if (bgLoadResult.IsBusy != true)
                {
                    bgLoadResult.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanResultViewModel|LoadScanResult|", ex);
            }
        }
        

        private void StopScan(object obj)
        {
            try
            {
                RaiseMessageBoxEvent(UiEnums.UiCommand.RemoveFiles, null);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanViewModel|stopscan|", ex);
            }
        }

        /// <summary>
        /// Raises the message-box event with the main-window target and no payload, so listeners
        /// can switch screens.
        /// </summary>
        public void GoBack(Object obj)
        {
            try
            {
                RaiseMessageBoxEvent(UiEnums.StartupWindow.MainWindow, null);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanViewModel|GotoBack|", ex);
            }
        }
        #endregion


    }
}
