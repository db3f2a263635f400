/*
 * Drives the startup manager screen: it loads startup entries on a BackgroundWorker, has them
 * scanned, sorted and shown, and sums up how many are infected. The refresh command nulls
 * LsResults and starts the worker. The DoWork handler rebuilds LsResults only when it finds it
 * null, calls FillStartupList to reload, filter, scan and sort the entries, then adds each item
 * with its icon on the UI thread. The entry count is kept in the registry under startupcnt, which
 * GetStartUpStatus reads to set the status text and colour state. AppHost.IsStartupBusy and the
 * main window loader stay set from the start of a load until the worker completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Collections.ObjectModel;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using System.ComponentModel;
using System.Windows;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Management;
using System.Windows.Threading;
using Microsoft.Win32;
using TotalSecurity.Views;



namespace TotalSecurity.Views
{
    public sealed class StartupManagerViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        #region Globals
        private ProtectionEnums.WebProtectionState startUpState;
        private string iconBase64;
        private string startUpStatus;
        private int startUpCount;
        private int infectedStartUpCount;
        private ScanResultModel scanResultModel;
        #endregion

        #region Public Variables
        /// <summary>
        /// Created when the view model is built; FillStartupList recreates it only if it has been
        /// set to null. Its startupItems list is replaced by the sorted list after each refresh.
        /// </summary>
        private StartupManager2 startupScanner = new StartupManager2(true);
        private ObservableCollection<cStartupItem> lsResults;
        /// <summary>
        /// After a refresh this and startupScanner.startupItems point at the same sorted list, so a
        /// change to one shows in the other.
        /// </summary>
        public List<cStartupItem> DisplayedItems = new List<cStartupItem>();
        /// <summary>
        /// The DoWork and RunWorkerCompleted handlers are attached once in the constructor.
        /// RunWorkerAsync throws InvalidOperationException if it is called while IsBusy is true.
        /// </summary>
        internal BackgroundWorker Worker = new BackgroundWorker();
        #endregion

        #region Properties
        public ObservableCollection<cStartupItem> LsResults
        {
            get { return lsResults; }
            set
            {
                lsResults = value;
                OnPropertyChanged("LsResults");
            }
        }
        /// <summary>
        /// Plain property with no change notification; it is created in the constructor and used by
        /// DeleteItem to remove threats.
        /// </summary>
        public ScanResultModel oScanResultModel
        {
            get { return scanResultModel; }
            set { scanResultModel = value; }
        }
        public string IconBase64
        {
            get
            {
                return iconBase64;
            }

            set
            {
                iconBase64 = value;
                OnPropertyChanged("IconBase64");
            }
        }
        public string StartUpStatus
        {
            get
            {
                return startUpStatus;
            }

            set
            {
                startUpStatus = value;
                OnPropertyChanged("StartUpStatus");
            }
        }
        public int StartUpCount
        {
            get
            {
                return startUpCount;
            }

            set
            {
                startUpCount = value;
                OnPropertyChanged("StartUpCount");
            }
        }
        public int InfectedStartUpCount
        {
            get
            {
                return infectedStartUpCount;
            }

            set
            {
                infectedStartUpCount = value;
                OnPropertyChanged("InfectedStartUpCount");
            }
        }
        public ProtectionEnums.WebProtectionState eStartUpStatus
        {
            get
            {
                return startUpState;
            }

            set
            {
                startUpState = value;
                OnPropertyChanged("eStartUpStatus");
            }
        }

        #endregion
        #region Commands
        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read, so a binding holds
        /// whichever instance it read.
        /// </summary>
        public System.Windows.Input.ICommand StartupManagerShow
        {
            get { return new DelegateCommand(StartupManagerForm); }
        }
        public System.Windows.Input.ICommand RefreshStartupCommand
        {
            get { return new DelegateCommand(RefreshStartup); }
        }
        public System.Windows.Input.ICommand DeleteItemCommand
        {
            get { return new DelegateCommand(DeleteItem); }
        }
        /// <summary>
        /// Runs the same RefreshStartup as RefreshStartupCommand, but is enabled or disabled
        /// through StartUpRefreshCommandCanExecute.
        /// </summary>
        public System.Windows.Input.ICommand StartUpRefreshCommand
        {
            get { return new DelegateCommand(RefreshStartup, StartUpRefreshCommandCanExecute); }
        }
        #endregion
        #region Constructor
        public StartupManagerViewModel()
        {
            try
            {
                oScanResultModel = new ScanResultModel();
                Worker.DoWork += bgLoadStartupItems_DoWork;
                Worker.RunWorkerCompleted += bgLoadStartupDetails_RunWorkerCompleted;
                // LsResults is still null here, so the infected count comes out 0 and the status
                // depends only on the count stored by an earlier load.
                GetStartUpStatus();
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|StartupManagerViewModel", ex); }
        }

        /// <summary>
        /// Execute when Refresh startup item button clicked - Fill data grid again
        /// </summary>
        /// <param name="obj">Null</param>
        private void RefreshStartup(object obj)
        {
            try
            {
                // Returning while a load runs keeps RunWorkerAsync from being called a second
                // time.
                if (Worker.IsBusy) { return; }
                AppHost.IsStartupBusy = true;
                // Clearing LsResults is what lets the DoWork handler rebuild the list; with a
                // non-null collection it returns without loading.
                LsResults = null;
                LoadStartupItems(true);
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|RefreshStartup|", ex); }
        }

        /// <summary>
        /// Execute when Startup item load completed - Hide all progress bars
        /// </summary>
        /// <param name="sender">Param not used in this method</param>
        /// <param name="e">Param not used in this method</param>
        private void bgLoadStartupDetails_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
                }));
                // After a refresh, DisplayedItems is the same list object as
                // startupScanner.startupItems, so this empties both; the rows remain in LsResults.
                DisplayedItems.Clear();
                AppHost.IsStartupBusy = false;
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|bgLoadStartupDetails_RunWorkerCompleted", ex); }
        }
        #endregion
        #region Public fuctions
        /// <summary>
        /// This function is executed when user clicked ShowAll Control Windows Startup item button
        /// </summary>
        /// <param name="obj"></param>
        private void StartupManagerForm(object obj)
        {
            try
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.StartupManager, false, null);
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|StartupManagerForm|", ex); }
        }
        /// <summary>
        /// Load all startup items
        /// </summary>
        public void LoadStartupItems(bool isRefresh)
        {
            try
            {
                AppHost.IsStartupBusy = true;
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(true, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
                }));
                // The flag travels as e.Argument and is unboxed in the DoWork handler. If the
                // worker is already busy, the exception from this call is caught and logged below.
                Worker.RunWorkerAsync(isRefresh);
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|LoadStartupItems|", ex); }
        }

        private void bgLoadStartupItems_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string ScanToken;
                bool isRefresh;
                // Runs on the worker thread. A non-null LsResults means the list is already
                // loaded, so the method returns at once and RunWorkerCompleted still hides the
                // loader.
                if (LsResults == null)
                {
                    LsResults = new ObservableCollection<cStartupItem>();
                }
                else
                {
                    return;
                }
                isRefresh = false;
                // Any argument that is not a bool leaves isRefresh false. In that case
                // FillStartupList reloads nothing, and the rows come from whatever
                // startupScanner.startupItems already holds.
                if (e.Argument != null && e.Argument is bool)
                {
                    isRefresh = (bool)e.Argument;
                }
                FillStartupList(isRefresh);
                // The default bitmap is encoded once and used as the icon for any item whose file
                // icon encodes to null.
                ScanToken = IconEncoder.EncodeBitmap(Resources2.GetStartupDefaultBitmap());
                // Enumerates startupScanner.startupItems after FillStartupList has replaced it
                // with the sorted list, so rows appear in that order.
                foreach (cStartupItem Item in startupScanner.startupItems)
                {
                    // Each add is marshalled to the UI thread, because a WPF-bound
                    // ObservableCollection must be changed on the dispatcher's thread. Invoke
                    // blocks, so items arrive one at a time in list order.
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, delegate ()
                    {
                        Item.IconBase64 = IconEncoder.EncodeFileIcon(Item.Path) ?? ScanToken;
                        LsResults.Add(Item);
                    });
                }
                // Stored as a string so that GetStartUpStatus can read it back, including when the
                // view model is next constructed, before any load.
                RegionCatalog.SetRegistryValue("startupcnt", Convert.ToString(LsResults.Count()), RegistryValueKind.String);
                GetStartUpStatus();
                OnPropertyChanged("LsResults");
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|bgLoadStartupItems_DoWork", ex); }
        }

        /// <summary>
        /// Gets all the startup entries and adds them in a collection for displaying in the startup manager tab
        /// </summary>
        public void FillStartupList(bool isRefresh)
        {
            try
            {
                // With isRefresh false nothing happens here, and the caller uses the existing
                // startupItems.
                if (isRefresh)
                {
                    RegionCatalog.Helper.Prepare();
                    if (startupScanner == null)
                        startupScanner = new StartupManager2(true);
                    startupScanner.LoadStartupDetails(false);
                    // The steps run in this order: reload the entries, apply the view filters on
                    // the UI thread, let the service scan them only when it reports running, then
                    // sort. Without the service, items keep whatever ScanStatus they were loaded
                    // with.
                    DisplayedItems = startupScanner.startupItems;
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                    {
                        ServiceManager.ApplyFilters(WindowView.StartupManager, "", true);
                    }));
                    if (cEnums.eErrorCodes.SUCCESS == AppGlobals.Config.IsServiceRunning())
                    {
                        AppGlobals.Config.ScanStartupItems(DisplayedItems);
                    }
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        // Sorts by the integer value of ScanStatus, highest first.
                        // OrderByDescending is stable, so items with equal status keep their load
                        // order; statuses 1, 3, 1 come out as 3, 1, 1. The sorted copy is assigned
                        // to both fields.
                        startupScanner.startupItems = DisplayedItems = DisplayedItems.OrderByDescending(x => (int)x.ScanStatus).ToList();
                    }));
                }
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|FillStartupList", ex); }
        }

        /// <summary>
        /// Analysis the startup entries and shows status to the user
        /// </summary>
        private void GetStartUpStatus()
        {
            try
            {
                // A non-numeric stored value makes Convert.ToInt32 throw; the catch logs it and
                // leaves the previous status in place.
                int StartupCount = Convert.ToInt32(RegionCatalog.GetRegistryValue<string>("startupcnt", "0"));
                if (StartupCount >= 1)
                {
                    StartUpCount = StartupCount;
                    // Example: a stored count of 12 with two Infected rows in LsResults gives
                    // StartUpCount 12, InfectedStartUpCount 2, the not-protected text and
                    // InfectionYellow. The total comes from the registry, while the infected
                    // number comes from the live list.
                    InfectedStartUpCount = LsResults != null ? LsResults.Where(x => x.ScanStatus == cEnumsAll.eScanStatus.Infected).Count() : 0;
                    if (InfectedStartUpCount > 0)
                    {
                        StartUpStatus = StringResources.GetString("IDS_STARTUP_NOT_PROTECTED");
                        eStartUpStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
                    }
                    else
                    {
                        StartUpStatus = StringResources.GetString("IDS_STARTUP_PROTECTED");
                        eStartUpStatus = ProtectionEnums.WebProtectionState.InfectionNotFoundGreen;
                    }
                }
                else
                {
                    // Zero or a negative stored count is treated as no entries and shown as
                    // protected.
                    StartUpCount = 0;
                    StartUpStatus = StringResources.GetString("IDS_STARTUP_PROTECTED");
                    eStartUpStatus = ProtectionEnums.WebProtectionState.InfectionNotFoundGreen;
                }
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|GetStartUpStatus", ex); }
        }

        /// <summary>
        /// This function is called when user clicked delete button of selected item
        /// </summary>
        /// <param name="Item"></param>
        private void DeleteItem(object Item)
        {
            bool Confirmed = false;
            try
            {
                // All the work runs on the dispatcher, so the nested Dispatcher.Invoke inside
                // FillStartupList executes synchronously on the same thread.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                {
                    // Nothing is removed unless the scan result model initializes with SUCCESS.
                    cEnums.eErrorCodes eErrorList = oScanResultModel.Initialize();
                    if (cEnums.eErrorCodes.SUCCESS == eErrorList)
                    {
                        // The parameter must be a cStartupItem, and any other object makes the
                        // cast throw, which is logged. An item without threat info leaves
                        // Confirmed false.
                        cThreatInfo? ThreatInfo = (cThreatInfo?)((cStartupItem)Item).ThreatInfo;
                        if (ThreatInfo.HasValue)
                        {
                            Confirmed = oScanResultModel.RemoveThreat(ThreatInfo.Value);
                        }
                        if (Confirmed)
                        {
                            ((MainWindowViewModel)App.mainWindow.DataContext).CountInfected();
                            // The list is refreshed only when no threats remain for that Uid, and
                            // the loop refreshes once for each row whose ThreatInfo.Uid matches.
                            if (oScanResultModel.GetThreats(ThreatInfo.Value.Uid).Count.ToString() == "0")
                            {
                                foreach (cStartupItem listItem in LsResults)
                                {
                                    if (listItem.ThreatInfo.Uid == ThreatInfo.Value.Uid)
                                    {
                                        ServiceManager.ApplyFilters(WindowView.StartupManager, "");
                                        // This reloads and rescans startupScanner.startupItems and
                                        // DisplayedItems; LsResults itself is not rebuilt here.
                                        FillStartupList(true);
                                        startupScanner.startupItems = DisplayedItems = DisplayedItems.OrderByDescending(x => (int)x.ScanStatus).ToList();
                                    }
                                }
                            }
                        }
                    }
                }));
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("StartupManagerViewModel|DeleteItem", ex); }
        }

        /// <summary>
        /// this function is used in enabling and disabling action buttons in startup manager 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool StartUpRefreshCommandCanExecute(object obj)
        {
            return CanExecute;
        }

        #endregion
    }
}
