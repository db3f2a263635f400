/*
 * Backs the scan screen with bindable state: progress numbers and texts, button flags, found-item
 * counts and the observable list of infected items. Every setter raises PropertyChanged under its
 * own name, and the screen can be refreshed as a whole with RefreshView or just for the list with
 * RefreshCleanState. Loading the last result goes through a BackgroundWorker whose work passes a
 * call to the main window's view model through the application dispatcher. The two commands leave
 * the screen through ChangeView, and CreateScanResult reads lstItems as it stands when called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using System.Windows.Threading;


namespace TotalSecurity.Views
{
    public sealed class ScanResultViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
         #region Variables

        /// <summary>
        /// Starts false. Within this class only the IsNoItemFound setter changes it, and that
        /// setter raises the notification.
        /// </summary>
        Boolean _IsnoitemFounds = false;
        /// <summary>
        /// Created once in the constructor and reused for every load; LoadScanResult checks IsBusy
        /// on this same instance.
        /// </summary>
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
            // Overload resolution picks the RunWorkerCompletedEventArgs version of
            // bgLoadResult_DoWork here, which has an empty body, so the end of a load triggers
            // nothing in this class.
            bgLoadResult.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgLoadResult_DoWork);
            // The collections are created before any caller can read them, so lstItems and Items
            // start empty, not null.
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

        public ICommand StopScanCommand
        {
           get
            {
                // Each read builds a new DelegateCommand around StopScan, with no CanExecute
                // predicate passed.
                return new DelegateCommand(StopScan);
            }
        }


        public ICommand BackButtonCommand
        {
           get
            {
                // Like StopScanCommand, this builds a fresh DelegateCommand, bound to GoBack, on
                // every read.
                return new DelegateCommand(GoBack);
            }
        }
      
        /// <summary>
        /// Unlike the other properties, this setter raises no PropertyChanged, so a binding that
        /// has already read it is not told about a replacement.
        /// </summary>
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
                // Replacing the collection raises lstItems and bindings follow the new instance.
                // Adds and removes inside it are reported by the ObservableCollection itself.
                _lstItems = value;
                OnPropertyChanged("lstItems");
            }
        }


        public List<TreeView_Model> Items
        {
            get
            {
                return _Items;
            }
            // Only this class can replace the list, but outside code can still add and remove
            // entries on the instance it gets.
            private set
            {
                _Items = value;
            }
        }
#endregion


        #region Scan progress
        /// <summary>
        /// Each property below follows one pattern: store the field, then raise PropertyChanged
        /// with the property's exact name. A misspelt name would leave bound controls showing stale
        /// values.
        /// </summary>
        bool _IsNormalScan;
        public bool IsNormalScan { get { return _IsNormalScan; } set { _IsNormalScan = value; OnPropertyChanged("IsNormalScan"); } }
        ProtectionEnums.WebProtectionState _eInfectionStatus;
        public ProtectionEnums.WebProtectionState eInfectionStatus { get { return _eInfectionStatus; } set { _eInfectionStatus = value; OnPropertyChanged("eInfectionStatus"); } }
        int _ProgressValueText;
        public int ProgressValueText { get { return _ProgressValueText; } set { _ProgressValueText = value; OnPropertyChanged("ProgressValueText"); } }
        double _ProgressValue;
        public double ProgressValue { get { return _ProgressValue; } set { _ProgressValue = value; OnPropertyChanged("ProgressValue"); } }
        string _Time_Elapsed;
        public string Time_Elapsed { get { return _Time_Elapsed; } set { _Time_Elapsed = value; OnPropertyChanged("Time_Elapsed"); } }
        int _TotalProgressValue;
        public int TotalProgressValue { get { return _TotalProgressValue; } set { _TotalProgressValue = value; OnPropertyChanged("TotalProgressValue"); } }
        string _strCurrentScanPhase;
        public string strCurrentScanPhase { get { return _strCurrentScanPhase; } set { _strCurrentScanPhase = value; OnPropertyChanged("strCurrentScanPhase"); } }
        int _ScanProgressValue;
        public int ScanProgressValue { get { return _ScanProgressValue; } set { _ScanProgressValue = value; OnPropertyChanged("ScanProgressValue"); } }
        int _DisplayFoundItems;
        public int DisplayFoundItems { get { return _DisplayFoundItems; } set { _DisplayFoundItems = value; OnPropertyChanged("DisplayFoundItems"); } }
        int _InfectedItem;
        public int InfectedItem { get { return _InfectedItem; } set { _InfectedItem = value; OnPropertyChanged("InfectedItem"); } }
        int _TotalValues;
        public int TotalValues { get { return _TotalValues; } set { _TotalValues = value; OnPropertyChanged("TotalValues"); } }
        int _ScannedCount;
        public int ScannedCount { get { return _ScannedCount; } set { _ScannedCount = value; OnPropertyChanged("ScannedCount"); } }
        int _PUPItem;
        public int PUPItem { get { return _PUPItem; } set { _PUPItem = value; OnPropertyChanged("PUPItem"); } }
        int _CookiesValue;
        public int CookiesValue { get { return _CookiesValue; } set { _CookiesValue = value; OnPropertyChanged("CookiesValue"); } }
        string _CurrentScanningFile;
        public string CurrentScanningFile { get { return _CurrentScanningFile; } set { _CurrentScanningFile = value; OnPropertyChanged("CurrentScanningFile"); } }
        int _RemainingValue;
        public int RemainingValue { get { return _RemainingValue; } set { _RemainingValue = value; OnPropertyChanged("RemainingValue"); } }
        int _OldStatus;
        public int OldStatus { get { return _OldStatus; } set { _OldStatus = value; OnPropertyChanged("OldStatus"); } }
        string _InfectionStatus;
        public string InfectionStatus { get { return _InfectionStatus; } set { _InfectionStatus = value; OnPropertyChanged("InfectionStatus"); } }
        string _Total_FileSystemCountText;
        public string Total_FileSystemCountText { get { return _Total_FileSystemCountText; } set { _Total_FileSystemCountText = value; OnPropertyChanged("Total_FileSystemCountText"); } }
        bool _ShowFinishButton;
        public bool ShowFinishButton { get { return _ShowFinishButton; } set { _ShowFinishButton = value; OnPropertyChanged("ShowFinishButton"); } }
        bool _ShowCommonButton;
        public bool ShowCommonButton { get { return _ShowCommonButton; } set { _ShowCommonButton = value; OnPropertyChanged("ShowCommonButton"); } }
        bool _ShowRemoveButton;
        public bool ShowRemoveButton { get { return _ShowRemoveButton; } set { _ShowRemoveButton = value; OnPropertyChanged("ShowRemoveButton"); } }
        bool _EnableCommonButton;
        public bool EnableCommonButton { get { return _EnableCommonButton; } set { _EnableCommonButton = value; OnPropertyChanged("EnableCommonButton"); } }
        string _DisplayItem;
        public string DisplayItem { get { return _DisplayItem; } set { _DisplayItem = value; OnPropertyChanged("DisplayItem"); } }
        ProtectionEnums.ScanState _eFileSystem;
        public ProtectionEnums.ScanState eFileSystem { get { return _eFileSystem; } set { _eFileSystem = value; OnPropertyChanged("eFileSystem"); } }
        ProtectionEnums.ScanState _eFileSystemLevel;
        public ProtectionEnums.ScanState eFileSystemLevel { get { return _eFileSystemLevel; } set { _eFileSystemLevel = value; OnPropertyChanged("eFileSystemLevel"); } }
        string _Objects_Scanned;
        public string Objects_Scanned { get { return _Objects_Scanned; } set { _Objects_Scanned = value; OnPropertyChanged("Objects_Scanned"); } }
        string _Total_Time_Elapsed;
        public string Total_Time_Elapsed { get { return _Total_Time_Elapsed; } set { _Total_Time_Elapsed = value; OnPropertyChanged("Total_Time_Elapsed"); } }
        string _Total_Objects_Scanned;
        public string Total_Objects_Scanned { get { return _Total_Objects_Scanned; } set { _Total_Objects_Scanned = value; OnPropertyChanged("Total_Objects_Scanned"); } }
        /// <summary>
        /// Nullable, so it can hold null as well as true and false. Bound to a check box's
        /// IsChecked, null shows as the indeterminate state.
        /// </summary>
        bool? _IsCheckAll;
        public bool? IsCheckAll { get { return _IsCheckAll; } set { _IsCheckAll = value; OnPropertyChanged("IsCheckAll"); } }
        bool _IsEnableAllCleaning;
        public bool IsEnableAllCleaning { get { return _IsEnableAllCleaning; } set { _IsEnableAllCleaning = value; OnPropertyChanged("IsEnableAllCleaning"); } }
        int _Clean_ItemCount;
        public int Clean_ItemCount { get { return _Clean_ItemCount; } set { _Clean_ItemCount = value; OnPropertyChanged("Clean_ItemCount"); } }
        int _Total_FileSystemCount;
        public int Total_FileSystemCount { get { return _Total_FileSystemCount; } set { _Total_FileSystemCount = value; OnPropertyChanged("Total_FileSystemCount"); } }
        int _FileSystemCount;
        public int FileSystemCount { get { return _FileSystemCount; } set { _FileSystemCount = value; OnPropertyChanged("FileSystemCount"); } }
        ProtectionEnums.ScanAction _eScanStatusProcess;
        public ProtectionEnums.ScanAction eScanStatusProcess { get { return _eScanStatusProcess; } set { _eScanStatusProcess = value; OnPropertyChanged("eScanStatusProcess"); } }
        bool _IsSnapVisible;
        public bool IsSnapVisible { get { return _IsSnapVisible; } set { _IsSnapVisible = value; OnPropertyChanged("IsSnapVisible"); } }
        bool _IsScanCompleted;
        public bool IsScanCompleted { get { return _IsScanCompleted; } set { _IsScanCompleted = value; OnPropertyChanged("IsScanCompleted"); } }

        /// <summary>
        /// Get-only with initializers, so each count object is created once with the view model and
        /// never replaced. Bindings to CookiesFound.Count and the like update through that
        /// FoundCount's own PropertyChanged.
        /// </summary>
        public FoundCount CookiesFound { get; } = new FoundCount();
        public FoundCount VirusesFound { get; } = new FoundCount();
        public FoundCount PupsFound { get; } = new FoundCount();

        /// <summary>A count of found items of one kind, shown on the scan screen.</summary>
        public sealed class FoundCount : TotalSecurityEngine.Data.PropertyChanges
        {
            int _Count;
            /// <summary>
            /// Raising Count here notifies only bindings on this FoundCount, not bindings on
            /// ScanResultViewModel.
            /// </summary>
            public int Count { get { return _Count; } set { _Count = value; OnPropertyChanged("Count"); } }
        }

        public void SetSnapVisibility(bool visible)
        {
            IsSnapVisible = visible;
        }

        /// <summary>Makes every binding read its property again.</summary>
        public void RefreshView()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>Makes the item list's bindings read the items' flags again.</summary>
        public void RefreshCleanState()
        {
            OnPropertyChanged("lstItems");
        }

        public void CompleteScan()
        {
            // No method of this class sets IsScanCompleted back to false.
            IsScanCompleted = true;
        }

        /// <summary>
        /// The report of the last scan: its details and the items the screen lists (the items
        /// the engine also saved in resultXmlPath).
        /// </summary>
        public ScanResultData CreateScanResult(cLastScanSettings lastScanDetails, string resultXmlPath)
        {
            ScanResultData data = new ScanResultData();
            data.ScanDateTime = lastScanDetails.ScanDate.ToString();
            // TotalCount comes from the settings' TotalErrorCount, not from lstItems.Count.
            data.TotalCount = lastScanDetails.TotalErrorCount;
            // Copies the current items into a new list, so later adds or removes on lstItems do
            // not change the report. The item objects themselves are shared, not copied.
            data.lstScanResult = new List<cInfectedItemData>(lstItems);
            return data;
        }
        #endregion

        #region Dowork Method

        void bgLoadResult_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // DoWork runs on a thread-pool thread, so the load is passed with the
                // application's dispatcher to DispatcherHelper.Invoke. It requires
                // App.mainWindow's DataContext to be a MainWindowViewModel for the cast to
                // succeed.
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, () =>
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).LoadLastScanResult();
                });
            }
            catch (Exception ex)
            {
                // An exception that reaches this catch is logged and the worker still finishes
                // normally, so the completion event carries no error.
                RegionCatalog.Logger.LogError("ScanResultViewModel|bgLoadResult_DoWork|", ex);
            }
        }

        void bgLoadResult_DoWork(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        #endregion

        #region Commands

        internal void LoadScanResult()
        {
            try
            {
                // RunWorkerAsync throws InvalidOperationException when the worker is still busy. A
                // call made while a load is running is skipped instead, not queued.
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
                // StopScanCommand leads here, and it asks ChangeView for
                // UiEnums.UiCommand.RemoveFiles with a null argument.
                ChangeView(UiEnums.UiCommand.RemoveFiles, null);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanViewModel|stopscan|", ex);
            }
        }

        public void GoBack(Object obj)
        {
            try
            {
                // Returns to the main window view through ChangeView. It is public, so it can be
                // called directly as well as through BackButtonCommand.
                ChangeView(UiEnums.StartupWindow.MainWindow, null);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanViewModel|GotoBack|", ex);
            }
        }
        #endregion


    }
}
