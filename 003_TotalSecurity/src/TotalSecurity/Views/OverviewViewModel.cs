/*
 * Backs the overview screen by turning registration, registry values and saved settings into a
 * status alert, a description, a title and button text, and by switching protection shields on and
 * off. SetOverviewStatus picks one ProtectionAlert by a fixed priority and writes the centred
 * title to the main window's status label. Shield changes run on three BackgroundWorkers whose
 * DoWork handlers send each UI and settings step to the dispatcher. The IsAllow properties are the
 * shared state that those steps read and copy into RegionCatalog.Settings. Commands reach the rest
 * of the app through the MainWindowViewModel held as the main window's DataContext.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using System.Collections.Generic;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using System.Threading;

namespace TotalSecurity.Views
{
  public sealed partial class OverviewViewModel : TotalSecurityEngine.Data.PropertyChanges
  {
    private string recommendedAction;
    private bool isScanPerformed;
    private bool isDatabaseUptoDate;
    private bool isRegisteredVersion;
    private bool isHitVisableButton;
    private string realTimeProtection;
    private string infectionFound;
    private string protectionUpdate;
    private string lastScan;
    private ProtectionEnums.WebProtectionState infectionStatus;
    private string titleStatus;
    private string osName;
    private ProtectionEnums.ProtectionAlert productStatus;
    private string mainButtonText;
    private string usbFont;
    private string subscriptionStatus;
    private bool isAllowOnAccess;
    private bool isAllowWebShield;
    private bool isAllowFireWall;
    private bool isAllowLiveUpdate;
    private bool isAllowUSBProtection;
    private bool showLastScan;
    /// <summary>
    /// Last shield type taken from a ShieldsWorker argument. The Revert methods pass it to
    /// ShowNagForShield so the nag concerns that shield.
    /// </summary>
    private TotalSecurityEngine.Base.cEnumsAll.ShieldType shields;
    private string noOfSignature;
    private string dbVersion;
    /// <summary>
    /// When true, the next shields run leaves AppHost.IsWebScanRunning untouched. That run then clears the flag.
    /// </summary>
    public bool IsRestartPending;
    /// <summary>
    /// Runs UpdateShieldsDoWork for one ShieldType at a time. UpdateShields will not start it while
    /// any of the three workers is busy.
    /// </summary>
    public System.ComponentModel.BackgroundWorker ShieldsWorker;
    /// <summary>
    /// Runs StartShieldsDoWork, which turns the shields on. A boolean true argument also shows the
    /// loader.
    /// </summary>
    public System.ComponentModel.BackgroundWorker StartWorker;
    /// <summary>
    /// Runs StopShieldsDoWork through DisableAllShields. It has only a DoWork handler.
    /// </summary>
    public System.ComponentModel.BackgroundWorker StopWorker;
    /// <summary>
    /// Used for the service pack check that decides whether the firewall may be started.
    /// </summary>
    private ScanUtils scanUtils = new ScanUtils();
    /// <summary>
    /// When false, the next ShieldsWorker run shows no loader and no service pack dialog.
    /// UpdateShieldsCompleted sets it back to true, so clearing it affects only one run.
    /// </summary>
    public bool ShowNotices = true;

    /// <summary>
    /// Loads the shield switches from saved settings and wires the three workers. Any exception is
    /// logged, and the object is still created.
    /// </summary>
    public OverviewViewModel()
    {
      try
      {
        this.IsScanPerformed = false;
        this.IsDatabaseUptoDate = false;
        this.sUSB_Font = "á";
        // When no shield settings are saved yet, firewall, USB and live update are switched on and saved to
        // RegionCatalog.Settings. The lines below then reload every switch from RegionCatalog.Settings, so the stored
        // values always win.
        if (!System.IO.File.Exists(RegionCatalog.GetAllShieldsPath()))
        {
          this.IsAllowFireWall = true;
          this.IsAllowUSBProtection = true;
          this.IsAllowLiveUpdate = true;
          RegionCatalog.Settings.AutoUpdate = true;
          RegionCatalog.Settings.UsbProtectionOn = true;
          RegionCatalog.Settings.FireWallOn = true;
          RegionCatalog.Settings.oUpdateSettings.AutoUpdate = true;
          RegionCatalog.Settings.SetAllShieldSettings();
          RegionCatalog.Settings.SetUpdateSettings(RegionCatalog.Settings.oUpdateSettings);
        }
        // Web shield and on-access get no default above; they come only from saved settings.
        this.IsAllowWebShield = RegionCatalog.Settings.WebShieldOn;
        this.IsAllowOnAccess = RegionCatalog.Settings.OnAccessOn;
        this.IsAllowUSBProtection = RegionCatalog.Settings.UsbProtectionOn;
        this.IsAllowLiveUpdate = RegionCatalog.Settings.AutoUpdate;
        this.IsAllowFireWall = RegionCatalog.Settings.FireWallOn;
        // A worker's DoWork runs on a pool thread. When the worker is started from the UI thread,
        // its RunWorkerCompleted runs back on the UI thread, which is why the completed handlers
        // touch the main window directly.
        this.ShieldsWorker = new System.ComponentModel.BackgroundWorker();
        this.ShieldsWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.UpdateShieldsDoWork);
        this.ShieldsWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.UpdateShieldsCompleted);
        this.StartWorker = new System.ComponentModel.BackgroundWorker();
        this.StartWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.StartShieldsDoWork);
        this.StartWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.StartShieldsCompleted);
        this.StopWorker = new System.ComponentModel.BackgroundWorker();
        this.StopWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.StopShieldsDoWork);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|OverviewViewModel|", ex);
      }
    }

    /// <summary>
    /// Text of the recommended-action button. RefreshRecommendedAction sets it from the
    /// registration state and the infection count.
    /// </summary>
    public string sRemmmendedAction
    {
      get
      {
        return this.recommendedAction;
      }
      set
      {
        this.recommendedAction = value;
        this.OnPropertyChanged("sRemmmendedAction");
      }
    }

    public bool IsScanPerformed
    {
      get
      {
        return this.isScanPerformed;
      }
      set
      {
        this.isScanPerformed = value;
        this.OnPropertyChanged("IsScanPerformed");
      }
    }

    /// <summary>Whether the shield switches take clicks; off while a shield change runs.</summary>
    public bool IsHitVisableButton
    {
      get
      {
        return this.isHitVisableButton;
      }
      set
      {
        this.isHitVisableButton = value;
        this.OnPropertyChanged("IsHitVisableButton");
      }
    }

    public bool IsDatabaseUptoDate
    {
      get
      {
        return this.isDatabaseUptoDate;
      }
      set
      {
        this.isDatabaseUptoDate = value;
        this.OnPropertyChanged("IsDatabaseUptoDate");
      }
    }

    public bool IsRegisteredVersion
    {
      get
      {
        return this.isRegisteredVersion;
      }
      set
      {
        this.isRegisteredVersion = value;
        this.OnPropertyChanged("IsRegisteredVersion");
      }
    }

    public string RealTimeProtection
    {
      get
      {
        return this.realTimeProtection;
      }
      set
      {
        this.realTimeProtection = value;
        this.OnPropertyChanged("RealTimeProtection");
      }
    }

    /// <summary>
    /// Setting this also recomputes sRemmmendedAction. A whole-number string or null lets that
    /// refresh pick a text; other text makes RefreshRecommendedAction log an error and keep the old
    /// text.
    /// </summary>
    public string InfectionFound
    {
      get
      {
        return this.infectionFound;
      }
      set
      {
        this.infectionFound = value;
        this.OnPropertyChanged("InfectionFound");
        this.RefreshRecommendedAction();
      }
    }

    public string ProtectionUpdate
    {
      get
      {
        return this.protectionUpdate;
      }
      set
      {
        this.protectionUpdate = value;
        this.OnPropertyChanged("ProtectionUpdate");
      }
    }

    public string LastScan
    {
      get
      {
        return this.lastScan;
      }
      set
      {
        this.lastScan = value;
        this.OnPropertyChanged("LastScan");
      }
    }

    /// <summary>
    /// Colour level chosen by SetOverviewStatus. Its integer value is also copied to
    /// AppHost.InfectionStatus.
    /// </summary>
    public ProtectionEnums.WebProtectionState eInfectionStatus
    {
      get
      {
        return this.infectionStatus;
      }
      set
      {
        this.infectionStatus = value;
        this.OnPropertyChanged("eInfectionStatus");
      }
    }

    public string TitleStatus
    {
      get
      {
        return this.titleStatus;
      }
      set
      {
        this.titleStatus = value;
        this.OnPropertyChanged("TitleStatus");
      }
    }

    /// <summary>
    /// Receives the status description text that SetOverviewStatus builds for the chosen alert.
    /// </summary>
    public string OSName
    {
      get
      {
        return this.osName;
      }
      set
      {
        this.osName = value;
        this.OnPropertyChanged("OSName");
      }
    }

    /// <summary>
    /// Alert selected by SetOverviewStatus. Attributes on its enum value supply the resource keys
    /// for the title and the description.
    /// </summary>
    public ProtectionEnums.ProtectionAlert oProductStatus
    {
      get
      {
        return this.productStatus;
      }
      set
      {
        this.productStatus = value;
        this.OnPropertyChanged("oProductStatus");
      }
    }

    /// <summary>
    /// Reset to the fix-now text on each status pass. Only the QUICKSCAN and SECURE branches switch
    /// it to the scan-now text.
    /// </summary>
    public string MainButtonText
    {
      get
      {
        return this.mainButtonText;
      }
      set
      {
        this.mainButtonText = value;
        this.OnPropertyChanged("MainButtonText");
      }
    }

    public string sUSB_Font
    {
      get
      {
        return this.usbFont;
      }
      set
      {
        this.usbFont = value;
        this.OnPropertyChanged("sUSB_Font");
      }
    }

    public string SubscriptionStatus
    {
      get
      {
        return this.subscriptionStatus;
      }
      set
      {
        this.subscriptionStatus = value;
        this.OnPropertyChanged("SubscriptionStatus");
      }
    }

    public bool IsAllowOnAccess
    {
      get
      {
        return this.isAllowOnAccess;
      }
      set
      {
        this.isAllowOnAccess = value;
        this.OnPropertyChanged("IsAllowOnAccess");
      }
    }

    public bool IsAllowWebShield
    {
      get
      {
        return this.isAllowWebShield;
      }
      set
      {
        this.isAllowWebShield = value;
        this.OnPropertyChanged("IsAllowWebShield");
      }
    }

    public bool IsAllowFireWall
    {
      get
      {
        return this.isAllowFireWall;
      }
      set
      {
        this.isAllowFireWall = value;
        this.OnPropertyChanged("IsAllowFireWall");
      }
    }

    public bool IsAllowLiveUpdate
    {
      get
      {
        return this.isAllowLiveUpdate;
      }
      set
      {
        this.isAllowLiveUpdate = value;
        this.OnPropertyChanged("IsAllowLiveUpdate");
      }
    }

    public bool IsAllowUSBProtection
    {
      get
      {
        return this.isAllowUSBProtection;
      }
      set
      {
        this.isAllowUSBProtection = value;
        this.OnPropertyChanged("IsAllowUSBProtection");
      }
    }

    public bool isShowLastScan
    {
      get
      {
        return this.showLastScan;
      }
      set
      {
        this.showLastScan = value;
        this.OnPropertyChanged("isShowLastScan");
      }
    }

    /// <summary>
    /// Set on the worker thread by UpdateShieldsDoWork from the worker argument.
    /// </summary>
    public TotalSecurityEngine.Base.cEnumsAll.ShieldType oShields
    {
      get
      {
        return this.shields;
      }
      set
      {
        this.shields = value;
        this.OnPropertyChanged("oShields");
      }
    }

    public string sNoofSignature
    {
      get
      {
        return this.noOfSignature;
      }
      set
      {
        this.noOfSignature = value;
        this.OnPropertyChanged("sNoofSignature");
      }
    }

    public string sDbVersion
    {
      get
      {
        return this.dbVersion;
      }
      set
      {
        this.dbVersion = value;
        this.OnPropertyChanged("sDbVersion");
      }
    }

    /// <summary>
    /// Each command property builds a new DelegateCommand on every read; none of them caches an
    /// instance.
    /// </summary>
    public System.Windows.Input.ICommand StartQuickScan
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.StartScan));
      }
    }

    /// <summary>
    /// The command parameter is the ScreenAction name that ShowScreen parses.
    /// </summary>
    public System.Windows.Input.ICommand MenuCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.ShowScreen), new Predicate<object>(this.CanExecuteMenu));
      }
    }

    public System.Windows.Input.ICommand StartQuickScanMain
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.StartQScanMain), new Predicate<object>(this.CanExecuteQuickScanMain));
      }
    }

    public System.Windows.Input.ICommand ScanResultTabItemCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.LoadResult));
      }
    }

    public System.Windows.Input.ICommand StartFirstScanCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.StartFirstScan));
      }
    }

    public System.Windows.Input.ICommand StartUpdateCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.StartUpdate));
      }
    }

    public System.Windows.Input.ICommand GeneralSettingCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.ShowGeneralSettings));
      }
    }

    /// <summary>
    /// FixNowMain expects the ProtectionAlert name as the command parameter.
    /// </summary>
    public System.Windows.Input.ICommand FixNowMainCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.FixNowMain), new Predicate<object>(this.CanExecuteFixNow));
      }
    }

    /// <summary>
    /// The parameter must be a ShieldType for UpdateShieldsDoWork to change a shield.
    /// </summary>
    public System.Windows.Input.ICommand UpdateShieldsCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.UpdateShields), new Predicate<object>(this.CanExecuteUpdateShields));
      }
    }

    public System.Windows.Input.ICommand ShowNagCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.ShowNag), new Predicate<object>(this.CanExecuteShowNag));
      }
    }

    public System.Windows.Input.ICommand ShowNagUSBCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.ShowNagUsb), new Predicate<object>(this.CanExecuteShowNagUsb));
      }
    }

    public System.Windows.Input.ICommand OpenOnAccessScreenCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.OpenOnAccessScreen), new Predicate<object>(this.CanExecuteOpenOnAccess));
      }
    }

    public System.Windows.Input.ICommand RecommendedActionCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.RecommendedAction), new Predicate<object>(this.CanExecuteRecommendedAction));
      }
    }

    public System.Windows.Input.ICommand RegistrationStatusCommand
    {
      get
      {
        return new DelegateCommand(new Action<object>(this.ShowRegistrationStatus), new Predicate<object>(this.CanExecuteRegistrationStatus));
      }
    }

    /// <summary>
    /// Registered users go to the Settings screen. Others get the activation nag for the on-access
    /// shield, and the nag flag defaults to true because the first argument is null.
    /// </summary>
    private void OpenOnAccessScreen(object e)
    {
      try
      {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
          ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Settings, false, null, ProtectionEnums.PageFlags.ACT_APPLICATIONSCREEN, ProtectionEnums.PageOptions.OVERVIEW, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
        else
          this.ShowNagForShield(null, TotalSecurityEngine.Base.cEnumsAll.ShieldType.ONACCESS);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|OpenOnAccessScreen|", ex);
      }
    }

    private void StartScan(object e)
    {
      try
      {
        this.ChangeView(UiEnums.ScanView.QuickScan, null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|StartScan|", ex);
      }
    }

    private void LoadResult(object e)
    {
      try
      {
        ((MainWindowViewModel)App.mainWindow.DataContext).ShowScanResult(null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|LoadResult|", ex);
      }
    }

    /// <summary>
    /// Only registered users start the first scan. Others see the general activation nag with flag
    /// true.
    /// </summary>
    private void StartFirstScan(object e)
    {
      try
      {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
          ((MainWindowViewModel)App.mainWindow.DataContext).StartFirstScan(null);
        else
          this.ShowNag(null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|LoadResult|", ex);
      }
    }

    /// <summary>
    /// Closes the tray notifier windows first, then parses the command parameter into a
    /// ScreenAction. Convert.ToString turns a null parameter into an empty string before parsing,
    /// and any parse error is logged.
    /// </summary>
    private void ShowScreen(object e)
    {
      try
      {
        WindowUtils.CloseTrayNotifierWindows();
        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(EnumIterators.ParseEnum<TotalSecurityEngine.Base.cEnumsAll.ScreenAction>(System.Convert.ToString(e)), false, null, ProtectionEnums.PageFlags.ACT_NONE, ProtectionEnums.PageOptions.OVERVIEW, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|ShowScreen|error", ex);
      }
    }

    /// <summary>
    /// Used by the fix-now, recommended-action and quick-scan command paths to start the main scan.
    /// </summary>
    private void StartQScanMain(object e)
    {
      try
      {
        ((MainWindowViewModel)App.mainWindow.DataContext).StartScanByType(null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|StartQScanMain|error", ex);
      }
    }

    private void StartUpdate(object e)
    {
      try
      {
        ((MainWindowViewModel)App.mainWindow.DataContext).StartUpdateOnly(null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|StartUpdate|error", ex);
      }
    }

    private void ShowGeneralSettings(object e)
    {
      try
      {
        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Settings, false, null, ProtectionEnums.PageFlags.ACT_APPLICATIONSCREEN, ProtectionEnums.PageOptions.OVERVIEW, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|StartUpdate|error", ex);
      }
    }

    /// <summary>
    /// Picks one alert by priority, fills the description, colour, title and button text, then
    /// centres the title in the main window's status label, resizes the shell and reloads the
    /// database details. A false e means on-access is off. f is the infection count and selects
    /// singular or plural text. Example: a registered user with a database present and f = 2 gets
    /// ITEM_FOUND, red status, and a title formatted with 2.
    /// </summary>
    public void SetOverviewStatus(bool e, int f)
    {
      try
      {
        // Reset on every call so that only the scan branches below need to override it.
        this.MainButtonText = StringResources.GetString("IDS_FIXNOW_OVERVIEW");
        // Stays 0 unless IsProtectionOutDated fills it, so both NO_DB texts are formatted with 0.
        int days = 0;
        // The unregistered state outranks every other alert, including found infections and a
        // missing database.
        if (!RegionCatalog.Registration.GetDetails().GetIsRegistered())
        {
          // Provisional. The last step of this block sets red or yellow again from f.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.PRODUCT_EXPIRED;
          if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
          {
            // Key type 1 selects the subscription wording; any other key type takes the free-trial
            // wording.
            if (RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
            {
              // f == 1 picks the singular resource and any larger count the plural one; both are
              // formatted with f.
              if (f > 0)
              {
                if (f == 1)
                  this.OSName = string.Format(StringResources.GetString("IDS_INFECTION_SUBTRIAL"), f);
                else
                  this.OSName = string.Format(StringResources.GetString("IDS_INFECTIONS_SUBTRIAL"), f);
              }
              else
                this.OSName = StringResources.GetString("IDS_PRODUCT_SUBSEXPIRED_DES");
            }
            else if (f > 0)
            {
              if (f == 1)
                this.OSName = string.Format(StringResources.GetString("IDS_INFECTION_FREETRIAL"), f);
              else
                this.OSName = string.Format(StringResources.GetString("IDS_INFECTIONS_FREETRIAL"), f);
            }
            else
              this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
          }
          else if (f > 0)
          {
            if (f == 1)
              this.OSName = string.Format(StringResources.GetString("IDS_INFECTION_TRIAL"), f);
            else
              this.OSName = string.Format(StringResources.GetString("IDS_INFECTIONS_TRIAL"), f);
          }
          else
            this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
          // Any infection count turns the unregistered status red; zero keeps it yellow.
          if (f > 0)
            this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionFoundRed;
          else
            this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
        }
        else if (this.IsDatabaseMissing())
        {
          // NO_DB with the AlternateValue text when IsDatabaseMissing reports true. This outranks
          // a nonzero infection count.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.NO_DB;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), days);
        }
        else if (f > 0)
        {
          // Infections rank above a pending update, outdated protection and switched-off shields.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionFoundRed;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.ITEM_FOUND;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
        }
        else if (this.IsDatabaseUpdateAvailable())
        {
          // A pending update reuses NO_DB but takes its LocalizedString text instead of the
          // AlternateValue one.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.NO_DB;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(this.oProductStatus)), days);
        }
        else if (this.IsProtectionOutDated(ref days))
        {
          // days now holds the age that IsProtectionOutDated computed, for example 10 when the
          // stored date is 10 days old.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.DB_OUTDATED;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(this.oProductStatus)), days);
          // The WSC command runs whenever this branch is taken.
          AppGlobals.Config.ExecuteWscCommand();
        }
        else if (!e)
        {
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.ONACCESS_OFF;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
        }
        else if (!RegionCatalog.Settings.FireWallOn && !this.IsFreeTrialUser())
        {
          // Free-trial users, as IsFreeTrialUser defines them, never get FIREWALL_OFF or
          // DBPROTECTION. For them both checks fall through to the scan test.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.FIREWALL_OFF;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
        }
        else if (!RegionCatalog.Settings.oUpdateSettings.AutoUpdate && !this.IsFreeTrialUser())
        {
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.DBPROTECTION;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
        }
        else if (!this.IsScanCompleted())
        {
          // IsScanCompleted is false when scancmpt is 0, missing or unreadable.
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.QUICKSCAN;
          this.OSName = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
          this.MainButtonText = StringResources.GetString("IDS_SCANNOW");
        }
        else
        {
          this.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionNotFoundGreen;
          this.oProductStatus = ProtectionEnums.ProtectionAlert.SECURE;
          string str = string.Format(StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
          cLastScanSettings lastScanDetails = RegionCatalog.Settings.GetLastScanDetails();
          // The LocalizedString text is used only when the last scan had at least one error and
          // every error equals the cleaned plus excluded items. A null result keeps the default
          // text.
          if (lastScanDetails != null && lastScanDetails.TotalErrorCount >= 1 && lastScanDetails.TotalErrorCount == lastScanDetails.CleanTotalCount + lastScanDetails.ExcludeCount)
            str = string.Format(StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
          this.OSName = str;
          this.MainButtonText = StringResources.GetString("IDS_SCANNOW");
        }
        // With one infection the title uses the LocalizedString text; with any other count its StringValue.
        // Every non-infection alert takes its StringValue formatted with the display OS.
        if (this.oProductStatus == ProtectionEnums.ProtectionAlert.ITEM_FOUND)
        {
          if (f == 1)
            this.TitleStatus = string.Format(StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(this.oProductStatus)), f);
          else
            this.TitleStatus = string.Format(StringResources.GetString(EnumHelper.GetText<StringValueAttribute>(this.oProductStatus)), f);
        }
        else
          this.TitleStatus = string.Format(StringResources.GetString(EnumHelper.GetText<StringValueAttribute>(this.oProductStatus)), AppHost.HardwareDetails.DisplayOS);
        // Titles shorter than 28 characters get spaces on both sides to centre them in a 28-wide
        // label. With length 20, num1 = 8, num2 = 24 and num3 = 28, so four spaces go on each
        // side. With length 21, num1 = 7, num2 = 24 and num3 = 27, one short of 28 because the
        // halving is integer division.
        if (this.TitleStatus.Length < 28)
        {
          int num1 = 28 - this.TitleStatus.Length;
          int num2 = num1 / 2 + this.TitleStatus.Length;
          int num3 = num1 / 2 + num2;
          ((MainWindowViewModel)App.mainWindow.DataContext).statusLabel.Text = this.TitleStatus.PadLeft(num2).PadRight(num3);
        }
        else
          ((MainWindowViewModel)App.mainWindow.DataContext).statusLabel.Text = this.TitleStatus;
        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeShellSize();
        // Exposes the colour level as an int for code outside this view model.
        AppHost.InfectionStatus = (int) this.eInfectionStatus;
        // Runs last, so the database labels refresh on every status pass. An exception earlier in
        // the method skips it.
        this.LoadDbVersion();
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|SetOverviewStatus|", ex);
      }
    }

    /// <summary>
    /// Returns true only when the stored date parses and is more than the registry value "dbotdt" days old. e
    /// receives the day count whenever the date parses, not only when it returns true. A missing
    /// key leaves e untouched. A date not in "MM-dd-yyyy" form throws, is logged, and returns
    /// false.
    /// </summary>
    private bool IsProtectionOutDated(ref int e)
    {
      bool flag = false;
      try
      {
        string set = RegionCatalog.GetRegistryValue<string>("protupdatedate", string.Empty);
        if (!string.IsNullOrEmpty(set))
        {
          DateTime dateTime = System.DateTime.ParseExact(set, "MM-dd-yyyy", RegionCatalog.DateCulture);
          // Whole-day difference between today and the stored date. A future date gives a negative
          // count, which stays below any threshold of 0 or more.
          int int32 = System.Convert.ToInt32(System.DateTime.Now.Date.Subtract(dateTime.Date).TotalDays);
          // With dbotdt missing the threshold is 0, so any date before today counts as out of
          // date.
          if (int32 > RegionCatalog.GetRegistryValue<int>("dbotdt", 0))
            flag = true;
          e = int32;
        }
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|IsProtectionOutDated|", ex);
      }
      return flag;
    }

    /// <summary>
    /// Returns true when IsAutoUpdateLocked() returns false. An exception is logged and reported as false.
    /// </summary>
    private bool IsDatabaseMissing()
    {
      bool flag = false;
      try
      {
        if (!AppHost.IsAutoUpdateLocked())
          flag = true;
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|isDatabaseAvailable|", ex);
      }
      return flag;
    }

    /// <summary>
    /// Reads scancmpt as an int. Any nonzero value gives true; 0 or a missing key gives false. A
    /// read error is logged and reported as false.
    /// </summary>
    public bool IsScanCompleted()
    {
      bool flag = false;
      try
      {
        flag = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("scancmpt", 0));
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|IsScanCompleted|", ex);
      }
      return flag;
    }

    /// <summary>
    /// Acts on the ProtectionAlert named by the command parameter; alerts without a case do
    /// nothing. Each shield fix sets its switch first and then starts ShieldsWorker, which reads
    /// that switch.
    /// </summary>
    private void FixNowMain(object e)
    {
      try
      {
        WindowUtils.CloseTrayNotifierWindows();
        ProtectionEnums.ProtectionAlert @enum = EnumIterators.ParseEnum<ProtectionEnums.ProtectionAlert>(System.Convert.ToString(e));
        switch (@enum)
        {
          case ProtectionEnums.ProtectionAlert.DB_OUTDATED:
          case ProtectionEnums.ProtectionAlert.NO_DB:
            ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, null, ProtectionEnums.PageFlags.ACT_NONE, ProtectionEnums.PageOptions.OVERVIEW, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
            break;
          case ProtectionEnums.ProtectionAlert.DBPROTECTION:
            // The switch is set before the worker starts because UpdateShieldsDoWork copies
            // IsAllowLiveUpdate into the settings. If ShieldsWorker is already busy,
            // RunWorkerAsync throws InvalidOperationException and the catch logs it.
            this.IsAllowLiveUpdate = true;
            this.ShieldsWorker.RunWorkerAsync(cEnumsAll.ShieldType.LIVEUPDATE);
            break;
          case ProtectionEnums.ProtectionAlert.ITEM_FOUND:
            // Found infections open the scan results.
            this.ChangeView(UiEnums.UiCommand.LoadResult, null);
            break;
          case ProtectionEnums.ProtectionAlert.ONACCESS_OFF:
            // UpdateShieldsDoWork passes this IsAllowOnAccess value to ApplyOnAccessState.
            this.IsAllowOnAccess = true;
            this.ShieldsWorker.RunWorkerAsync(cEnumsAll.ShieldType.ONACCESS);
            break;
          case ProtectionEnums.ProtectionAlert.PRODUCT_EXPIRED:
            // All three upgrade entry points set UpgradeShowSource to their own source value before calling OpenBuyNow:
            // FixNow, Recommended and Status.
            AppHost.UpgradeShowSource = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_OverViewFixNow;
            AppHost.OpenBuyNow(null);
            break;
          case ProtectionEnums.ProtectionAlert.FIREWALL_OFF:
            // Flips the current value instead of forcing true. UpdateShieldsDoWork then starts or
            // stops the firewall according to the new value.
            this.IsAllowFireWall = !this.IsAllowFireWall;
            this.ShieldsWorker.RunWorkerAsync(cEnumsAll.ShieldType.FIREWALL);
            break;
          case ProtectionEnums.ProtectionAlert.SCAN_PENDING:
          // The pending, quick-scan and secure states all start the main scan.
          case ProtectionEnums.ProtectionAlert.QUICKSCAN:
          case ProtectionEnums.ProtectionAlert.SECURE:
            this.StartQScanMain(null);
            break;
        }
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|FixNowMain|", ex);
      }
    }

    /// <summary>
    /// True only when dbavailable reads exactly 1. A value of 0, a missing key, any other number or
    /// a read error gives false.
    /// </summary>
    private bool IsDatabaseUpdateAvailable()
    {
      bool flag = false;
      try
      {
        if (RegionCatalog.GetRegistryValue<short>("dbavailable", 0) == 1)
          flag = true;
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|IsDatabaseUpdateAvailable|", ex);
      }
      return flag;
    }

    /// <summary>
    /// Drops the request without notice while any of the three workers is busy, so a toggle clicked
    /// during a change is not queued. The parameter goes to UpdateShieldsDoWork unchanged.
    /// </summary>
    internal void UpdateShields(object e)
    {
      try
      {
        if (this.ShieldsWorker.IsBusy || this.StartWorker.IsBusy || this.StopWorker.IsBusy)
          return;
        this.ShieldsWorker.RunWorkerAsync(e);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|UpdateShields|", ex);
      }
    }

    private void ShowNag(object e)
    {
      try
      {
        this.ShowNagForShield(e, TotalSecurityEngine.Base.cEnumsAll.ShieldType.NONE);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|ShowNag|", ex);
      }
    }

    private void ShowNagUsb(object e)
    {
      try
      {
        this.ShowNagForShield(e, TotalSecurityEngine.Base.cEnumsAll.ShieldType.USBPROTECTION);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|ShowNag|", ex);
      }
    }

    /// <summary>
    /// A boolean e is passed on as the nag flag; null or any other type means true. f tells the
    /// main window which shield the nag concerns, with NONE for the general nag.
    /// </summary>
    private void ShowNagForShield(
      object e,
      TotalSecurityEngine.Base.cEnumsAll.ShieldType f)
    {
      try
      {
        bool flag = true;
        if (e is bool)
          flag = (bool) e;
        ((MainWindowViewModel)App.mainWindow.DataContext).ShowActivationNag(flag, f);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|ShowNag|", ex);
      }
    }

    /// <summary>
    /// Runs on the worker thread. Every change to the view or to bound properties goes to
    /// Application.Current.Dispatcher through DispatcherHelper.Invoke. An argument that is not a
    /// ShieldType does nothing beyond showing the loader.
    /// </summary>
    private void UpdateShieldsDoWork(object e, System.ComponentModel.DoWorkEventArgs f)
    {
      // The context objects carry the owner and the error codes into the actions that run on the
      // dispatcher.
      ShieldsWorkContext context = new ShieldsWorkContext();
      context.WorkArgs = f;
      context.Owner = this;
      try
      {
        ShieldsWorkStepContext step = new ShieldsWorkStepContext();
        step.Context = context;
        // When IsRestartPending is set, AppHost.IsWebScanRunning is left alone for this run. The flag is always
        // cleared, so it affects only one run.
        if (!this.IsRestartPending)
          AppHost.IsWebScanRunning = true;
        this.IsRestartPending = false;
        // ShowNotices is read here and reset to true only in the completed handler, so one setting
        // covers the whole run.
        if (this.ShowNotices)
          DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ShowUpdateLoader));
        step.ErrorCode = TotalSecurityEngine.Base.cEnums.eErrorCodes.NONE;
        if (context.WorkArgs.Argument is TotalSecurityEngine.Base.cEnumsAll.ShieldType)
        {
          this.oShields = (TotalSecurityEngine.Base.cEnumsAll.ShieldType) context.WorkArgs.Argument;
          switch (this.oShields)
          {
            case TotalSecurityEngine.Base.cEnumsAll.ShieldType.ONACCESS:
              // For unregistered users, each shield case reverts the switch, shows the nag and
              // returns early. Those returns skip ApplyAllShieldSettings and the 1.5 second wait.
              if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
              {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.RevertOnAccessAndShowNag));
                return;
              }
              // ApplyOnAccessState receives the current IsAllowOnAccess. The same value is then
              // written to OnAccessOn and saved.
              DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(step.ApplyOnAccess));
              RegionCatalog.Settings.OnAccessOn = this.IsAllowOnAccess;
              // OnAccessEnableDisable(true) runs only when the active protection settings were
              // saved.
              if (RegionCatalog.Settings.SetActiveProtectionSettings())
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(OverviewViewModel.EnableOnAccess));
              break;
            case TotalSecurityEngine.Base.cEnumsAll.ShieldType.FIREWALL:
              if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
              {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.RevertFirewallAndShowNag));
                return;
              }
              // A set firewallauto value switches IsAllowFireWall on before the check below.
              if (RegionCatalog.GetRegistryValue<bool>("firewallauto", false))
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.EnableFirewallSwitch));
              if (this.IsAllowFireWall)
              {
                string longDescription = string.Empty;
                string appImageURL = string.Empty;
                // Without the service pack the firewall is not started. With ShowNotices,
                // answering Yes in the dialog opens the returned link. Whatever the answer, the
                // switch and the saved setting go back to off and the run ends.
                if (!this.scanUtils.IsServicePack1Installed(ref longDescription, ref appImageURL))
                {
                  if (this.ShowNotices && DialogNotifier.ShowDialogPopUp(StringResources.GetString("IDS_APPNAME"), longDescription, MessageButtons.YesNo, false, false) == DialogResult.Yes)
                    System.Diagnostics.Process.Start(appImageURL);
                  DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.DisableFirewallSetting));
                  return;
                }
                // firewallauto is cleared before the start, so the forced switch-on happens only
                // once.
                RegionCatalog.SetRegistryValue<bool>("firewallauto", false, Microsoft.Win32.RegistryValueKind.DWord);
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(step.StartFirewall));
              }
              else
              {
                // Turning the shield off stops the firewall, clears the switch and adds an off
                // entry to the firewall log.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(OverviewViewModel.StopFirewall));
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.DisableFirewallSwitch));
                RegionCatalog.Settings.InsertFirewallLog(string.Empty, cEnums.FirewallOperation.FIREWALL_OFF_STATUS);
              }
              // Both paths that do not return end here. They save the switch to FireWallOn and
              // reload the firewall application list.
              DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ApplyFirewallSetting));
              break;
            case TotalSecurityEngine.Base.cEnumsAll.ShieldType.LIVEUPDATE:
              if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
              {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.RevertLiveUpdateAndShowNag));
                return;
              }
              // The flag is written to both RegionCatalog.Settings.AutoUpdate and oUpdateSettings before the
              // settings are saved.
              RegionCatalog.Settings.AutoUpdate = this.IsAllowLiveUpdate;
              RegionCatalog.Settings.oUpdateSettings.AutoUpdate = this.IsAllowLiveUpdate;
              RegionCatalog.Settings.SetUpdateSettings(RegionCatalog.Settings.oUpdateSettings);
              // WSC gets 1 when auto update is on and 3 when it is off. The command runs only if
              // SetWSCStatus returns true.
              if (RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.protectionUpdSubStatus, RegionCatalog.Settings.AutoUpdate ? 1 : 3))
                AppGlobals.Config.ExecuteWscCommand();
              break;
            case TotalSecurityEngine.Base.cEnumsAll.ShieldType.USBPROTECTION:
              if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
              {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.RevertUsbAndShowNag));
                return;
              }
              // USB makes no service call here. The value is copied to the settings and to the
              // scan settings control.
              DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ApplyUsbSetting));
              break;
          }
          // Reached by every shield case that did not return, and by a ShieldType outside the four
          // cases. Saves all shield settings and refreshes the web protection visibility.
          DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(OverviewViewModel.ApplyAllShieldSettings));
          // Holds the worker for 1.5 seconds, so the completed handler that hides the loader and
          // re-enables the switches runs no sooner.
          Thread.Sleep(1500);
        }
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|bgUpdateShields_DoWork|", ex);
      }
    }

    /// <summary>
    /// Runs after every ShieldsWorker run, including early returns and runs that ended in a logged
    /// exception.
    /// </summary>
    private void UpdateShieldsCompleted(
      object e,
      System.ComponentModel.RunWorkerCompletedEventArgs f)
    {
      try
      {
        // IsWebScanRunning is cleared only when neither IsShieldsBusy nor IsFirewallBusy is set.
        if (!AppHost.IsShieldsBusy && !AppHost.IsFirewallBusy)
          AppHost.IsWebScanRunning = false;
        // The loader and switches are restored only if ShowNotices was true. ShowNotices is then
        // reset so that the next run shows notices again.
        if (this.ShowNotices)
        {
          ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
          this.IsHitVisableButton = true;
          ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.IsHitVisableButton = true;
        }
        this.ShowNotices = true;
        // Switches to the Update screen only when the work result is boolean true. A null result
        // skips it.
        if (f.Result is bool && (bool) f.Result)
          ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, null, ProtectionEnums.PageFlags.ACT_NONE, ProtectionEnums.PageOptions.OVERVIEW, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
        MemoryTrimmer.TrimMemory();
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|bgUpdateShields_DoWork|", ex);
      }
    }

    /// <summary>
    /// Turns the shields on. It switches on on-access, USB and live update, saves on-access, starts
    /// the firewall when the service pack check passes, then saves the remaining switches. The
    /// steps are handed to the dispatcher in that order.
    /// </summary>
    private void StartShieldsDoWork(object e, System.ComponentModel.DoWorkEventArgs f)
    {
      try
      {
        StartShieldsContext context = new StartShieldsContext();
        context.Owner = this;
        // Unlike the shield-update run, this sets IsWebScanRunning every time and ignores IsRestartPending.
        AppHost.IsWebScanRunning = true;
        // Only a boolean true argument shows the loader. The completed handler hides the loader
        // and re-enables the switches in every case.
        if (f.Argument != null && f.Argument is bool && (bool) f.Argument)
          DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ShowStartLoader));
        context.ErrorCode = TotalSecurityEngine.Base.cEnums.eErrorCodes.NONE;
        DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.EnableShieldSwitches));
        // Sets the firewall switch on before the service pack check. A failed check resets it to
        // off.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ApplyOnAccessAndEnableFirewall));
        string longDescription = string.Empty;
        string appImageURL = string.Empty;
        if (this.scanUtils.IsServicePack1Installed(ref longDescription, ref appImageURL))
          DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.StartFirewall));
        else
          DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ResetFirewallSwitch));
        // Runs last, so the saved FireWallOn reflects the service pack outcome. OnAccessOn was
        // already saved by ApplyOnAccessAndEnableFirewall.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.SaveShieldSettings));
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|bgStartShields_DoWork|", ex);
      }
    }

    /// <summary>
    /// Unlike UpdateShieldsCompleted, it always hides the loader and re-enables the switches,
    /// without checking ShowNotices.
    /// </summary>
    private void StartShieldsCompleted(
      object e,
      System.ComponentModel.RunWorkerCompletedEventArgs f)
    {
      try
      {
        if (!AppHost.IsShieldsBusy && !AppHost.IsFirewallBusy)
          AppHost.IsWebScanRunning = false;
        ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
        this.IsHitVisableButton = true;
        ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.IsHitVisableButton = true;
        MemoryTrimmer.TrimMemory();
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|bgStartShields_RunWorkerCompleted|", ex);
      }
    }

    /// <summary>
    /// Fills the signature count and database version labels from the NS and VV entries returned by
    /// GetDbVersion. A null or empty dictionary shows the out-of-date text in both labels. If one
    /// key is absent, FirstOrDefault yields the default pair, whose null Value formats as an empty
    /// string.
    /// </summary>
    private void LoadDbVersion()
    {
      try
      {
        Dictionary<string, string> dbVersion = RegionCatalog.Settings.GetDbVersion();
        if (dbVersion != null)
        {
          if (dbVersion.Count > 0)
          {
            this.sNoofSignature = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_NO_SIGNATURE"), dbVersion.Where(e => e.Key == "NS").FirstOrDefault().Value);
            this.sDbVersion = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_DATABASE_VERSION"), dbVersion.Where(e => e.Key == "VV").FirstOrDefault().Value);
          }
          else
          {
            this.sNoofSignature = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_NO_SIGNATURE"), StringResources.GetString("IDS_OUT_OF_DATE"));
            this.sDbVersion = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_DATABASE_VERSION"), StringResources.GetString("IDS_OUT_OF_DATE"));
          }
        }
        else
        {
          this.sNoofSignature = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_NO_SIGNATURE"), StringResources.GetString("IDS_OUT_OF_DATE"));
          this.sDbVersion = string.Format("{0} <b>{1}<b>", StringResources.GetString("IDS_DATABASE_VERSION"), StringResources.GetString("IDS_OUT_OF_DATE"));
        }
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|GetDbVersion|", ex);
      }
    }

    /// <summary>
    /// Only StopWorker's busy state is checked. This can therefore start while ShieldsWorker or
    /// StartWorker is running.
    /// </summary>
    internal void DisableAllShields()
    {
      try
      {
        if (this.StopWorker.IsBusy)
          return;
        this.StopWorker.RunWorkerAsync();
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|DisableAllShields|", ex);
      }
    }

    /// <summary>
    /// Hands the two disable steps to the dispatcher, then trims memory on the worker thread.
    /// </summary>
    private void StopShieldsDoWork(object e, System.ComponentModel.DoWorkEventArgs f)
    {
      try
      {
        // Must run before ApplyDisabledShields. That step copies the IsAllow fields into
        // RegionCatalog.Settings, and it relies on this step having set them all to false.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.DisableShieldSwitches));
        DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ApplyDisabledShields));
        MemoryTrimmer.TrimMemory();
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|bgStopShields_DoWork|", ex);
      }
    }

    /// <summary>
    /// Registered users with InfectionFound of 0 or null start a scan; any other number opens the
    /// results. Unregistered users go to the purchase flow with the Recommended source. A
    /// non-numeric InfectionFound throws, and the error is logged with no action taken.
    /// </summary>
    private void RecommendedAction(object e)
    {
      try
      {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
        {
          if (System.Convert.ToInt32(this.InfectionFound) == 0)
            this.StartQScanMain(null);
          else
            this.LoadResult(null);
        }
        else
        {
          AppHost.UpgradeShowSource = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_OverViewRecommended;
          AppHost.OpenBuyNow(null);
        }
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|RecommendedAction|", ex);
      }
    }

    /// <summary>
    /// Opens the purchase flow whatever the registration state.
    /// </summary>
    private void ShowRegistrationStatus(object e)
    {
      try
      {
        AppHost.UpgradeShowSource = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_OverViewStatus;
        AppHost.OpenBuyNow(null);
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|RecommendedAction|", ex);
      }
    }

    /// <summary>
    /// Makes the same decision as RecommendedAction but sets only the button text. It runs on every
    /// InfectionFound change. For example, a registered user with "3" gets the remove-infections
    /// text, and an unregistered user gets the upgrade text.
    /// </summary>
    public void RefreshRecommendedAction()
    {
      try
      {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
        {
          if (System.Convert.ToInt32(this.InfectionFound) == 0)
            this.sRemmmendedAction = StringResources.GetString("IDS_RUN_SMART_SCAN");
          else
            this.sRemmmendedAction = StringResources.GetString("IDS_REMOVE_INFECTIONS");
        }
        else
          this.sRemmmendedAction = StringResources.GetString("IDS_UPGREADENOW");
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|RecommendedAction|", ex);
      }
    }

    /// <summary>
    /// True only for a registered key of type 2. Unregistered users get false. An error is logged
    /// and reported as false.
    /// </summary>
    public bool IsFreeTrialUser()
    {
      bool flag = false;
      try
      {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
          flag = true;
      }
      catch (System.Exception ex)
      {
        RegionCatalog.Logger.LogError("OverviewViewModel|IsFreeTrialUser|", ex);
      }
      return flag;
    }

    /// <summary>
    /// All nine CanExecute predicates return the same shared CanExecute value, so these commands
    /// are enabled or disabled together.
    /// </summary>
    private bool CanExecuteMenu(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteQuickScanMain(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteFixNow(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteUpdateShields(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteShowNag(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteShowNagUsb(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteOpenOnAccess(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteRecommendedAction(object e)
    {
      return this.CanExecute;
    }

    private bool CanExecuteRegistrationStatus(object e)
    {
      return this.CanExecute;
    }

    /// <summary>
    /// Blocks the switches in both this view and the firewall view while the loader shows.
    /// UpdateShieldsCompleted unblocks them.
    /// </summary>
    private void ShowUpdateLoader()
    {
      ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(true, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
      ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.IsHitVisableButton = false;
      this.IsHitVisableButton = false;
    }

    /// <summary>
    /// Each Revert method turns its switch back off and shows a nag with flag false for the shield
    /// held in oShields.
    /// </summary>
    private void RevertOnAccessAndShowNag()
    {
      this.IsAllowOnAccess = false;
      this.ShowNagForShield(false, this.oShields);
    }

    /// <summary>
    /// Static because it touches only the main window.
    /// </summary>
    private static void EnableOnAccess()
    {
      ((MainWindowViewModel)App.mainWindow.DataContext).OnAccessEnableDisable(true);
    }

    /// <summary>
    /// Unlike the other Revert methods, this one also writes the reverted value to RegionCatalog.Settings.
    /// </summary>
    private void RevertFirewallAndShowNag()
    {
      this.IsAllowFireWall = false;
      RegionCatalog.Settings.FireWallOn = this.IsAllowFireWall;
      this.ShowNagForShield(false, this.oShields);
    }

    private void EnableFirewallSwitch()
    {
      this.IsAllowFireWall = true;
    }

    /// <summary>
    /// Used when the service pack is missing. It saves the off value at once because the run ends
    /// before ApplyFirewallSetting.
    /// </summary>
    private void DisableFirewallSetting()
    {
      this.IsAllowFireWall = false;
      RegionCatalog.Settings.FireWallOn = this.IsAllowFireWall;
    }

    private static void StopFirewall()
    {
      ((MainWindowViewModel)App.mainWindow.DataContext).StopFirewall();
    }

    private void DisableFirewallSwitch()
    {
      this.IsAllowFireWall = false;
    }

    /// <summary>
    /// Copies the switch into FireWallOn and reloads the firewall application list.
    /// </summary>
    private void ApplyFirewallSetting()
    {
      RegionCatalog.Settings.FireWallOn = this.IsAllowFireWall;
      ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.LoadApplications();
    }

    private void RevertLiveUpdateAndShowNag()
    {
      this.IsAllowLiveUpdate = false;
      this.ShowNagForShield(false, this.oShields);
    }

    private void RevertUsbAndShowNag()
    {
      this.IsAllowUSBProtection = false;
      this.ShowNagForShield(false, this.oShields);
    }

    /// <summary>
    /// Keeps the scan settings control in step with this switch. ApplyAllShieldSettings later saves
    /// the value.
    /// </summary>
    private void ApplyUsbSetting()
    {
      RegionCatalog.Settings.UsbProtectionOn = this.IsAllowUSBProtection;
      ((MainWindowViewModel)App.mainWindow.DataContext).ScanSettingsControl.IsAllowUSBProtection = this.IsAllowUSBProtection;
    }

    /// <summary>
    /// Persists every shield setting, then reapplies the web protection visibility.
    /// </summary>
    private static void ApplyAllShieldSettings()
    {
      RegionCatalog.Settings.SetAllShieldSettings();
      ((MainWindowViewModel)App.mainWindow.DataContext).SetWebProtectionVisibility(AppHost.WebProtectionVisibility);
    }

    private void ShowStartLoader()
    {
      ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(true, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
      ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.IsHitVisableButton = false;
      this.IsHitVisableButton = false;
    }

    /// <summary>
    /// Saves the current on-access switch and enables on-access in the main window when saving
    /// succeeds. It then sets the firewall switch on for the service pack check that follows.
    /// </summary>
    private void ApplyOnAccessAndEnableFirewall()
    {
      RegionCatalog.Settings.OnAccessOn = this.IsAllowOnAccess;
      bool flag = RegionCatalog.Settings.SetActiveProtectionSettings();
      if (flag)
        ((MainWindowViewModel)App.mainWindow.DataContext).OnAccessEnableDisable(true);
      this.IsAllowFireWall = true;
    }

    /// <summary>
    /// Undoes the firewall switch-on from ApplyOnAccessAndEnableFirewall when the service pack
    /// check fails.
    /// </summary>
    private void ResetFirewallSwitch()
    {
      this.IsAllowFireWall = false;
    }

    /// <summary>
    /// Turns off the firewall, USB, live update and on-access switches and leaves the web shield as
    /// it is. It then applies on-access off in the main window and saves the active protection
    /// settings.
    /// </summary>
    private void DisableShieldSwitches()
    {
      this.IsAllowFireWall = false;
      this.IsAllowUSBProtection = false;
      this.IsAllowLiveUpdate = false;
      this.IsAllowOnAccess = false;
      RegionCatalog.Settings.OnAccessOn = this.IsAllowOnAccess;
      ((MainWindowViewModel)App.mainWindow.DataContext).ApplyOnAccessState(false);
      if (RegionCatalog.Settings.SetActiveProtectionSettings())
        ((MainWindowViewModel)App.mainWindow.DataContext).OnAccessEnableDisable(true);
    }

    /// <summary>
    /// Saves the firewall as off, stops it, logs the off state and reloads the firewall
    /// applications. It then saves auto update and USB before forcing USB off in the settings and
    /// in the scan settings control, which is also marked unregistered.
    /// </summary>
    private void ApplyDisabledShields()
    {
      RegionCatalog.Settings.FireWallOn = this.IsAllowFireWall;
      ((MainWindowViewModel)App.mainWindow.DataContext).StopFirewall();
      RegionCatalog.Settings.InsertFirewallLog(string.Empty, cEnums.FirewallOperation.FIREWALL_OFF_STATUS);
      ((MainWindowViewModel)App.mainWindow.DataContext).FirewallViewModel.LoadApplications();
      RegionCatalog.Settings.AutoUpdate = this.IsAllowLiveUpdate;
      RegionCatalog.Settings.UsbProtectionOn = this.IsAllowUSBProtection;
      RegionCatalog.Settings.SetAllShieldSettings();
      RegionCatalog.Settings.UsbProtectionOn = false;
      ((MainWindowViewModel)App.mainWindow.DataContext).ScanSettingsControl.IsAllowUSBProtection = false;
      ((MainWindowViewModel)App.mainWindow.DataContext).ScanSettingsControl.IsRegisteredVersion = false;
      RegionCatalog.Settings.oUpdateSettings.AutoUpdate = this.IsAllowOnAccess;
      RegionCatalog.Settings.SetUpdateSettings(RegionCatalog.Settings.oUpdateSettings);
    }

    /// <summary>
    /// Carries the owner and the DoWork arguments for one shields run.
    /// </summary>
    private sealed class ShieldsWorkContext
    {
      public OverviewViewModel Owner;
      public System.ComponentModel.DoWorkEventArgs WorkArgs;
    }

    private sealed partial class ShieldsWorkStepContext
    {
      public OverviewViewModel.ShieldsWorkContext Context;
      /// <summary>
      /// Holds the error code from the last dispatcher step that ran through this object.
      /// </summary>
      public TotalSecurityEngine.Base.cEnums.eErrorCodes ErrorCode;

      /// <summary>
      /// Applies the owner's on-access switch in the main window.
      /// </summary>
      public void ApplyOnAccess()
      {
        this.ErrorCode = ((MainWindowViewModel)App.mainWindow.DataContext).ApplyOnAccessState(this.Context.Owner.IsAllowOnAccess);
      }

      /// <summary>
      /// Records the result of the main window's firewall start.
      /// </summary>
      public void StartFirewall()
      {
        this.ErrorCode = ((MainWindowViewModel)App.mainWindow.DataContext).StartFirewall();
      }
    }

    private sealed partial class StartShieldsContext
    {
      public TotalSecurityEngine.Base.cEnums.eErrorCodes ErrorCode;
      public OverviewViewModel Owner;

      /// <summary>
      /// The firewall is left out here; ApplyOnAccessAndEnableFirewall and the service pack check
      /// set it.
      /// </summary>
      public void EnableShieldSwitches()
      {
        this.Owner.IsAllowOnAccess = true;
        this.Owner.IsAllowUSBProtection = true;
        this.Owner.IsAllowLiveUpdate = true;
      }

      public void StartFirewall()
      {
        this.ErrorCode = ((MainWindowViewModel)App.mainWindow.DataContext).StartFirewall();
      }

      /// <summary>
      /// Copies the switches into the settings and saves both the shield settings and the update
      /// settings. OnAccessOn is not written here.
      /// </summary>
      public void SaveShieldSettings()
      {
        RegionCatalog.Settings.FireWallOn = this.Owner.IsAllowFireWall;
        RegionCatalog.Settings.UsbProtectionOn = this.Owner.IsAllowUSBProtection;
        RegionCatalog.Settings.AutoUpdate = this.Owner.IsAllowLiveUpdate;
        RegionCatalog.Settings.oUpdateSettings.AutoUpdate = this.Owner.IsAllowLiveUpdate;
        RegionCatalog.Settings.SetAllShieldSettings();
        RegionCatalog.Settings.SetUpdateSettings(RegionCatalog.Settings.oUpdateSettings);
      }
    }
  }
}
