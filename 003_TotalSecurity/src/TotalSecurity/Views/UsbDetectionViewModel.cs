/*
 * Drives the pop-up shown when a USB device is detected. Assigning Tag fills the heading, drive
 * text and drive id through BindData. The scan command shows the main window and hands the drive
 * to the main scan flow, which stores it as a custom scan target, switches the main window to its
 * scan screen, starts the scan and closes the pop-up. Progress arrives from the main window's
 * third-state handler in UpdateValue, which rewrites the progress, file-count and time texts;
 * StartUSBScan pushes a first snapshot through the same method before asking the service to run,
 * and the stop command asks the configuration to stop the USB scan.
 */
namespace TotalSecurity.Views
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using TotalSecurityEngine.Base;
    using TotalSecurityEngine.IPC;
    using DiscountLevel = TotalSecurityEngine.Base.cEnums.DiscountLevel;
    using eErrorCodes = TotalSecurityEngine.Base.cEnums.eErrorCodes;
    using eScanCategory = TotalSecurityEngine.Base.cEnums.eScanCategory;
    using eUSBScanStatus = TotalSecurityEngine.Base.cEnums.eUSBScanStatus;
    using ScreenAction = TotalSecurityEngine.Base.cEnumsAll.ScreenAction;
    using ScreenId = TotalSecurityEngine.Base.cEnumsAll.ScreenId;

    public sealed class UsbDetectionViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// Becomes true only after RunUsbScan reports SUCCESS, and nothing in this class sets it
        /// back to false after construction.
        /// </summary>
        private bool usbScanStarted;
        public System.ComponentModel.BackgroundWorker ScanWorker;
        private UsbDeviceInfo tag;
        private string driverName;
        private string usbDetectHeading;
        private string driveName;
        private bool isUsbDetected;
        private string progressValueText;
        private string itemFoundText;
        private double progressValue;
        private double totalProgressValue;
        private string durationValue;
        private string finishedValue;
        private bool isShowRemoveButton;

        /// <summary>
        /// No try/catch here. App.mainWindow must already exist and carry a MainWindowViewModel
        /// when this is created, or the constructor throws. UpdateValue is handed over as a
        /// ThirdStateHandler, so the service's USB scan progress reaches these texts.
        /// </summary>
        public UsbDetectionViewModel()
        {
            // The field is written directly, without a change notification, since no view can be
            // bound to the object while its constructor runs.
            this.isUsbDetected = true;
            this.usbScanStarted = false;
            this.IsShowRemoveButton = false;
            ((MainWindowViewModel)App.mainWindow.DataContext).AddThirdStateHandler(new MainWindowViewModel.ThirdStateHandler(this.UpdateValue));
        }

        /// <summary>
        /// Runs from the Tag setter whenever a non-null device is assigned. A throw from
        /// GetDriveName or GetDriveId is logged, and the texts after the failing call keep their
        /// earlier values.
        /// </summary>
        internal void BindData()
        {
            try
            {
                // Both texts format the same Tag.GetDriveName() value into their resource string.
                this.sUsbDetectHeading = string.Format(StringResources.GetString("IDS_USB_DETECT_HEADING"), this.Tag.GetDriveName());
                this.sDriveName = string.Format(StringResources.GetString("IDS_SCAN_DRIVE"), this.Tag.GetDriveName());
                // DriverName is filled from the drive id, not from the drive name used in the two
                // texts above.
                this.DriverName = this.Tag.GetDriveId();
                // Reached only when all three texts were set, so a failed bind never raises
                // IsUsbDetected here.
                this.IsUsbDetected = true;
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|BindData|", ex);
            }
        }

        /// <summary>
        /// Both branches show the main window and run StartMainScan, but in opposite order. When
        /// IsUninstallInProgress() is true, the scan is handed to DispatcherHelper.Invoke first and
        /// the window follows. Otherwise the window is shown first and the scan is started directly.
        /// Keep the per-branch order when editing either one.
        /// </summary>
        private void Scanbtn(object parameter)
        {
            try
            {
                if (AppHost.IsUninstallInProgress())
                {
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
                    {
                        this.StartMainScan(parameter);
                    }));
                    WindowUtils.ShowMainWindow();
                }
                else
                {
                    WindowUtils.ShowMainWindow();
                    this.StartMainScan(parameter);
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|ScanUSB|", ex);
            }
        }

        /// <summary>
        /// parameter must be the USB pop-up window, which is closed once the scan is handed on.
        /// </summary>
        private void StartMainScan(object parameter)
        {
            // The list carries the single drive name taken from Tag and is the argument to
            // SetCustomScanSettings.
            System.Collections.Generic.List<string> drives;
            drives = new System.Collections.Generic.List<string>();
            try
            {
                // A null or empty drive name skips everything below, so the pop-up stays open and
                // no scan starts.
                if (!string.IsNullOrEmpty(this.Tag.GetDriveName()))
                {
                    drives.Add(this.Tag.GetDriveName());
                    // The scan type is set and the main scan started only when
                    // SetCustomScanSettings returns true; on false the pop-up is still closed
                    // below.
                    if (drives.Count<string>() > 0 && RegionCatalog.Settings.SetCustomScanSettings(drives) == true)
                    {
                        // The category is written after the custom drive list is accepted and
                        // before StartCompleteScan, so both are in the settings when the scan is
                        // started.
                        RegionCatalog.Settings.oScanSettings.ScanType = eScanCategory.External_DeviceScan;
                        var vm = (MainWindowViewModel)App.mainWindow.DataContext;
                        vm.ChangeScreen(ScreenAction.Scan, false, null, 0, 0, ScreenId.PlanScreen, DiscountLevel.Unknown);
                        vm.StartCompleteScan(null);
                    }
                    // Closing is dispatched to the UI dispatcher, and a parameter that is not a
                    // Window makes the cast throw.
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
                    {
                        ((Window)parameter).Close();
                    }));
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|StartMainScan|", ex);
            }
            drives = null;
        }

        /// <summary>
        /// First pushes a starting snapshot into the view. The run request is sent only if the
        /// service runs within 5000 ms and RestartServiceIfRequired returns true.
        /// </summary>
        private void StartUSBScan()
        {
            wcfUSBProgress progress;
            eErrorCodes result = eErrorCodes.SUCCESS;
            try
            {
                bool flag = false;
                // The starting snapshot has status Start, area progress 0 and total 10.
                // UpdateValue reads the status, area progress, file name and the two counts, so
                // the view shows progress 0 and the initial-scan text, while the total of 10 is
                // not read there.
                progress = new wcfUSBProgress();
                progress.oScanAreas = eUSBScanStatus.Start;
                progress.ScanAreaProgress = 0;
                progress.TotalScanProgress = 10;
                progress.CurrentFileName = StringResources.GetString("IDS_INITIAL_SCANSEC");
                this.UpdateValue(progress);
                progress = null;
                // WaitForService waits up to 5000 ms for the service named in
                // RegionCatalog.ServiceName; flag is passed by reference but not read afterwards
                // here.
                if (AppHost.WaitForService(RegionCatalog.ServiceName, 5000, ref flag))
                {
                    // A false result ends the method silently, without a log entry and without a
                    // run request, leaving usbScanStarted false.
                    if (!((MainWindowViewModel)App.mainWindow.DataContext).RestartServiceIfRequired())
                    {
                        return;
                    }
                    result = AppGlobals.Config.RunUsbScan("D:\\");
                    if (result == eErrorCodes.SUCCESS)
                    {
                        RegionCatalog.Logger.LogInfo("Successfully Sent USbScanRunRequest", new object[0]);
                        this.usbScanStarted = true;
                    }
                    else
                    {
                        // The error code is logged by its enum name, and usbScanStarted stays
                        // false.
                        RegionCatalog.Logger.LogInfo("StartUSBScan : Error {0}", new object[]
                        {
                        result.ToString()
                        });
                    }
                }
                else
                {
                    RegionCatalog.Logger.LogInfo("USB Service not Started. Scan Aborted", new object[0]);
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|StartUSBScan|", ex);
            }
        }

        private void UpdateValue(wcfUSBProgress progress)
        {
            try
            {
                // A Stop status replaces the file name with the stopped text, and every other
                // status shows CurrentFileName as sent.
                if (progress.oScanAreas == eUSBScanStatus.Stop)
                {
                    this.ProgressValueText = StringResources.GetString("IDS_SCANNING_STOPPED");
                }
                else
                {
                    this.ProgressValueText = progress.CurrentFileName;
                }
                // ProgressValue follows ScanAreaProgress, and TotalProgressValue is not updated by
                // this method.
                this.ProgressValue = progress.ScanAreaProgress;
                // Both time texts are reset to "00:00:00" on every update, whatever the progress.
                this.DurationValue = "00:00:00";
                this.FinishedValue = "00:00:00";
                // TotalFilesCount fills placeholder {0} and TotalInfectedFiles placeholder {1}, so
                // 120 files with 2 infected give the resource text with 120 and 2 in those places.
                this.ItemFoundText = string.Format(StringResources.GetString("IDS_USB_PROCESS"), progress.TotalFilesCount, progress.TotalInfectedFiles);
            }
            catch (System.Exception ex)
            {
                // A null progress object throws on the first read and ends up here.
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|UpdateValue|", ex);
            }
        }

        private void StopUSBScan(object parameter)
        {
            try
            {
                // The stop request is sent whether or not usbScanStarted is true.
                AppGlobals.Config.StopUsbScan();
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayUSBDetectionViewModel|StopUSBScan|", ex);
            }

        }

        public UsbDeviceInfo Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                // The value is stored before BindData runs, since BindData reads it through Tag. A
                // null value is stored but skips BindData, so the texts from the previous device
                // stay, and the Tag notification is raised after the texts in both cases.
                this.tag = value;
                if (this.tag != null)
                {
                    BindData();
                }
                base.OnPropertyChanged("Tag");
            }
        }

        public string DriverName
        {
            get
            {
                return this.driverName;
            }
            set
            {
                this.driverName = value;
                base.OnPropertyChanged("DriverName");
            }
        }

        public string sUsbDetectHeading
        {
            get
            {
                return this.usbDetectHeading;
            }
            set
            {
                this.usbDetectHeading = value;
                base.OnPropertyChanged("sUsbDetectHeading");
            }
        }

        public string sDriveName
        {
            get
            {
                return this.driveName;
            }
            set
            {
                this.driveName = value;
                base.OnPropertyChanged("sDriveName");
            }
        }

        public bool IsUsbDetected
        {
            get
            {
                return this.isUsbDetected;
            }
            set
            {
                this.isUsbDetected = value;
                base.OnPropertyChanged("IsUsbDetected");
            }
        }

        public string ProgressValueText
        {
            get
            {
                return this.progressValueText;
            }
            set
            {
                this.progressValueText = value;
                base.OnPropertyChanged("ProgressValueText");
            }
        }

        public string ItemFoundText
        {
            get
            {
                return this.itemFoundText;
            }
            set
            {
                this.itemFoundText = value;
                base.OnPropertyChanged("ItemFoundText");
            }
        }

        public double ProgressValue
        {
            get
            {
                return this.progressValue;
            }
            set
            {
                this.progressValue = value;
                base.OnPropertyChanged("ProgressValue");
            }
        }

        public double TotalProgressValue
        {
            get
            {
                return this.totalProgressValue;
            }
            set
            {
                this.totalProgressValue = value;
                base.OnPropertyChanged("TotalProgressValue");
            }
        }

        public string DurationValue
        {
            get
            {
                return this.durationValue;
            }
            set
            {
                this.durationValue = value;
                base.OnPropertyChanged("DurationValue");
            }
        }

        public string FinishedValue
        {
            get
            {
                return this.finishedValue;
            }
            set
            {
                this.finishedValue = value;
                base.OnPropertyChanged("FinishedValue");
            }
        }

        public bool IsShowRemoveButton
        {
            get
            {
                return this.isShowRemoveButton;
            }
            set
            {
                this.isShowRemoveButton = value;
                base.OnPropertyChanged("IsShowRemoveButton");
            }
        }

        /// <summary>
        /// Each read returns a new DelegateCommand instance.
        /// </summary>
        public ICommand ScanUsbCommand
        {
            get
            {
                return new DelegateCommand(new Action<object>(this.Scanbtn));
            }
        }

        public ICommand StopUSBScanCommand
        {
            get
            {
                // Each read builds a new DelegateCommand bound to StopUSBScan, as with
                // ScanUsbCommand.
                return new DelegateCommand(new Action<object>(this.StopUSBScan));
            }
        }
    }
}
