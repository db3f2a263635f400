/*
 * Drives the web-protection panel, which shows the state of a browser extension in Internet
 * Explorer, Firefox and Chrome and lets the user refresh, install or enable it.
 * RefreshWebProtection runs a web scan on a background task, waits, saves the results through
 * RegionCatalog.Settings and redraws through SetWebResultScreen. SetWebResultScreen loads add-on
 * items from cAddonInfo and runs DisplayWebResults through the application dispatcher.
 * DisplayWebResults fills the three bound per-browser detail properties and the overall state.
 * WebProtectionButton reads those details to pick a dialog and then calls InstallExtension or
 * EnableExtension. AppHost.IsWebScanRunning and IsHitVisableButton are set around the scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.WebBase;

namespace TotalSecurity.Views
{
	public sealed partial class WebProtectionViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		/// <summary>
		/// Public field rather than a property, so replacing it raises no change notification; the
		/// refresh reads ScanResults from it after the scan.
		/// </summary>
		public WebScanner GeneralSettings;

		/// <summary>
		/// Cached per-browser results; WebProtectionButton and InstallExtension read the cWebItem
		/// held in GetWebItem() of each.
		/// </summary>
		private TotalSecurityEngine.WebBase.WebScanResult webGCResultDetail;

		/// <summary>
		/// Holds the Firefox result. It is assigned only through WebFFResultDetail, so every change
		/// raises a notification.
		/// </summary>
		private TotalSecurityEngine.WebBase.WebScanResult webFFResultDetail;

		/// <summary>
		/// Holds the Internet Explorer result. It is assigned only through WebIEResultDetail.
		/// </summary>
		private TotalSecurityEngine.WebBase.WebScanResult webIEResultDetail;

		/// <summary>
		/// Stays at 0 until DisplayWebResults first sets it through eWebProtectionStatus.
		/// </summary>
		private ProtectionEnums.WebProtectionState webProtectionStatus;

		private System.String browsingStatus;

		/// <summary>
		/// Starts true, so the buttons accept clicks before any refresh has run.
		/// </summary>
		private bool isHitVisableButton = true;

		public WebProtectionViewModel()
		{
			// Creates the scanner that RefreshWebProtection, InstallWebExtension and the
			// saved-result refresh all go through.
			this.GeneralSettings = new WebScanner();
		}
		public TotalSecurityEngine.WebBase.WebScanResult WebGCResultDetail
		{
			get
			{
				return this.webGCResultDetail;
			}
			set
			{
				// Every set raises PropertyChanged, even when the same result object is stored
				// again.
				this.webGCResultDetail = value;
				this.OnPropertyChanged("WebGCResultDetail");
			}
		}
		public TotalSecurityEngine.WebBase.WebScanResult WebFFResultDetail
		{
			get
			{
				return this.webFFResultDetail;
			}
			set
			{
				this.webFFResultDetail = value;
				this.OnPropertyChanged("WebFFResultDetail");
			}
		}
		public TotalSecurityEngine.WebBase.WebScanResult WebIEResultDetail
		{
			get
			{
				return this.webIEResultDetail;
			}
			set
			{
				this.webIEResultDetail = value;
				this.OnPropertyChanged("WebIEResultDetail");
			}
		}
		public ProtectionEnums.WebProtectionState eWebProtectionStatus
		{
			get
			{
				return this.webProtectionStatus;
			}
			set
			{
				this.webProtectionStatus = value;
				this.OnPropertyChanged("eWebProtectionStatus");
			}
		}
		public System.String BrowsingStatus
		{
			get
			{
				return this.browsingStatus;
			}
			set
			{
				this.browsingStatus = value;
				this.OnPropertyChanged("BrowsingStatus");
			}
		}
		/// <summary>Cleared while the refresh scan runs, so the buttons take no clicks.</summary>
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
		public System.Windows.Input.ICommand WebProtectionRefreshCommand
		{
			get
			{
				// Each read of the property builds a new DelegateCommand. Its predicate reads
				// CanExecute every time it is evaluated rather than once.
				return new DelegateCommand(new System.Action<System.Object>(this.RefreshWebProtection), new System.Predicate<System.Object>(delegate(System.Object parameter) {
				return this.CanExecute;
			}));
			}
		}
		public System.Windows.Input.ICommand WebProtectionCommand
		{
			get
			{
				return new DelegateCommand(new System.Action<System.Object>(this.WebProtectionButton), new System.Predicate<System.Object>(delegate(System.Object parameter) {
				return this.CanExecute;
			}));
			}
		}
		public System.Windows.Input.ICommand OpenAdBlockerWebsiteCommand
		{
			get
			{
				// Unlike the other three commands, this one is built without a predicate.
				return new DelegateCommand(new System.Action<System.Object>(this.OpenAdBlockerWebsite));
			}
		}
		public System.Windows.Input.ICommand WebProtection_CollapesVisable_Command
		{
			get
			{
				// Bound to the panel's collapse and expand control; the parameter text becomes a
				// PanelVisibility value.
				return new DelegateCommand(new System.Action<System.Object>(this.WebProtectionCollapseVisible), new System.Predicate<System.Object>(delegate(System.Object parameter) {
				return this.CanExecute;
			}));
			}
		}

		internal void LoadWebResults()
		{
			try
			{
				// Passing null makes DisplayWebResults fall back to the results saved by
				// SetWebProtection, so the panel can be drawn without scanning.
				this.SetWebResultScreen(null);
			}
			catch (System.Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|LoadWebResult|", Ex);
			}
		}

		private void OpenAdBlockerWebsite(System.Object data)
		{
			try
			{
				// The target comes from AppHost.GetAdBlockerUrl(); a failed launch is logged, not shown to the
				// user.
				System.Diagnostics.Process.Start(AppHost.GetAdBlockerUrl());
			}
			catch (System.Exception ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|OpenAdBlockerWebsite|", ex);
			}
		}

		/// <summary>
		/// Runs as a chain of three steps: the scan on a task, then a fixed wait, then the update.
		/// Plain ContinueWith runs each step whether or not the one before failed, so the update
		/// step is always reached.
		/// </summary>
		private void RefreshWebProtection(object obj)
		{
			try
			{
				// Set before the loader appears and the task starts, so code reading the flag sees
				// the scan as running for its whole length. The outer catch and both branches of
				// the final step set it back to false.
				AppHost.IsWebScanRunning = true;
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
				{
					((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(true, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
				}));
				// Set here on the calling thread; it is set back to true from the continuation,
				// which runs off the UI thread.
				IsHitVisableButton = false;
				Task.Factory.StartNew(delegate
				{
					try
					{
						BackgroundWorker worker = null;
						GeneralSettings.StartWebScan(ref worker, true);
					}
					catch (Exception ex)
					{
						// The scan's exceptions are logged and swallowed here, so the task ends
						// normally and the later steps still run.
						RegionCatalog.Logger.LogError("GeneralSettingsViewModel|Task.Factory.StartNew|RefreshWebResults", ex);
					}
				}).ContinueWith(delegate
				{
					// Holds the chain for 3000 ms after the scan task ends, before ScanResults is
					// read.
					Thread.Sleep(3000);
				}).ContinueWith(delegate(Task modifyResult)
				{
					try
					{
						// The stored results and screen are updated only when the scan produced
						// Results; the loader, buttons and flag are reset either way.
						if (GeneralSettings.ScanResults != null)
						{
							// Saved before the redraw because SetWebResultScreen(null) makes
							// DisplayWebResults read the saved results back. The panel then shows
							// exactly what was just stored.
							RegionCatalog.Settings.SetWebProtection(GeneralSettings.ScanResults);
							this.SetWebResultScreen(null);
						}
						// The continuation is not on the UI thread, so the loader is hidden
						// through the dispatcher.
						DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
						{
							((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
						}));
						IsHitVisableButton = true;
						AppHost.IsWebScanRunning = false;
					}
					catch (Exception ex)
					{
						RegionCatalog.Logger.LogError("WebProtectionViewModel|ContinueWith|RefreshWebResults|", ex);
						// On a failure in this step only the running flag is reset here.
						AppHost.IsWebScanRunning = false;
					}
				});
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|WebProtectionRefresh|", ex);
				AppHost.IsWebScanRunning = false;
			}
		}

		/// <summary>
		/// Builds a stand-alone result for a browser that has no scan result. The sub-category is
		/// chosen by browser type, and the result gets a new cWebItem carrying the type and
		/// IsInstalled. Status is None when not installed, otherwise InstalledEnable. For example,
		/// GetBrowserResult passes false, giving BrowserStatus false and Status None, and
		/// WebProtectionButton then shows the not-available dialog.
		/// </summary>
		private TotalSecurityEngine.WebBase.WebScanResult SetBrowserStatus(TotalSecurityEngine.WebBase.eBrowserType browserTYpe, System.Boolean IsInstalled)
		{
			TotalSecurityEngine.WebBase.WebScanResult webScanResult = null;
			try
			{
				webScanResult = new TotalSecurityEngine.WebBase.WebScanResult();
				switch (browserTYpe)
				{
				case TotalSecurityEngine.WebBase.eBrowserType.Unknown:
						webScanResult.SetSubCategory(TotalSecurityEngine.Base.cEnums.eSubTypes.None);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer:
						webScanResult.SetSubCategory(TotalSecurityEngine.Base.cEnums.eSubTypes.Web_AddonIE);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.Firefox:
						webScanResult.SetSubCategory(TotalSecurityEngine.Base.cEnums.eSubTypes.Web_AddonFF);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome:
						webScanResult.SetSubCategory(TotalSecurityEngine.Base.cEnums.eSubTypes.Web_AddonGC);
						break;
				}
				webScanResult.SetWebItem(new TotalSecurityEngine.WebBase.cWebItem());
				webScanResult.GetWebItem().ExtensionType = browserTYpe;
				webScanResult.GetWebItem().BrowserStatus = IsInstalled;
				webScanResult.GetWebItem().Status = (!IsInstalled) ? TotalSecurityEngine.WebBase.eExtensionStatus.None : TotalSecurityEngine.WebBase.eExtensionStatus.InstalledEnable;
				webScanResult.GetWebItem().BtnStatus = null;

				return webScanResult;
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|SetBrowserStatus|", Ex);
				// On an exception, the partly built result is returned; it is null if its
				// constructor was what threw.
				return webScanResult;
			}
			finally
			{
				// The returned reference was already evaluated, so nulling the local here does not
				// change what the caller receives.
				webScanResult = null;
			}
		}

		/// <summary>
		/// Reads the add-on items from cAddonInfo.DataList on the calling thread.
		/// DisplayWebResults, whose property sets raise bound notifications, is handed to
		/// DispatcherHelper.Invoke on the application dispatcher.
		/// </summary>
		public void SetWebResultScreen(System.Collections.Generic.List<TotalSecurityEngine.WebBase.WebScanResult> webProtectionResults)
		{
			TotalSecurityEngine.WebBase.cAddonInfo resultRegistry = null;
			System.Collections.Generic.List<TotalSecurityEngine.WebBase.cWebItem> scanItems = null;
			try
			{
				resultRegistry = new TotalSecurityEngine.WebBase.cAddonInfo();

				scanItems = resultRegistry.DataList();

				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
				{
					this.DisplayWebResults(webProtectionResults, scanItems);
				}));
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|SetWebResultScreen|", Ex);
			}
			finally
			{
				resultRegistry = null;
				scanItems = null;
			}
		}

		/// <summary>
		/// One result per browser, from the given results or else the saved ones (SetWebProtection):
		/// a browser with no result shows as not installed; a result's item takes the extension
		/// state the scan found, as cAddonInfo.GetCWebItem fills it.
		/// </summary>
		private void DisplayWebResults(System.Collections.Generic.List<TotalSecurityEngine.WebBase.WebScanResult> webProtectionResults, System.Collections.Generic.List<TotalSecurityEngine.WebBase.cWebItem> scanItems)
		{
			try
			{
				// The source is the given list, else the saved list, else an empty list. For
				// example, with null passed and nothing saved, all three browsers get
				// SetBrowserStatus(false) placeholders, no result needs action, and the state
				// becomes InfectionNotFoundGreen.
				System.Collections.Generic.List<TotalSecurityEngine.WebBase.WebScanResult> results = webProtectionResults ?? RegionCatalog.Settings.GetWebProtection() ?? new System.Collections.Generic.List<TotalSecurityEngine.WebBase.WebScanResult>();
				this.WebIEResultDetail = this.GetBrowserResult(results, scanItems, TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer);
				this.WebFFResultDetail = this.GetBrowserResult(results, scanItems, TotalSecurityEngine.WebBase.eBrowserType.Firefox);
				this.WebGCResultDetail = this.GetBrowserResult(results, scanItems, TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome);
				// The two states WebProtectionButton offers to fix need the user.
				bool actionRequired = results.Exists(r => r.Status == TotalSecurityEngine.WebBase.eExtensionStatus.NotInstalled || r.Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledDisable);
				// Reads the Status of each result in the list, not of the items. A browser absent
				// from the list therefore never makes the state yellow. Example: one result with
				// InstalledDisable and two with InstalledEnable gives InfectionYellow.
				this.eWebProtectionStatus = actionRequired ? ProtectionEnums.WebProtectionState.InfectionYellow : ProtectionEnums.WebProtectionState.InfectionNotFoundGreen;
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|DisplayWebResults|", Ex);
			}
		}

		private TotalSecurityEngine.WebBase.WebScanResult GetBrowserResult(System.Collections.Generic.List<TotalSecurityEngine.WebBase.WebScanResult> results, System.Collections.Generic.List<TotalSecurityEngine.WebBase.cWebItem> scanItems, TotalSecurityEngine.WebBase.eBrowserType browser)
		{
			// Find takes the first result whose wbType matches; any later result for the same
			// browser is ignored.
			TotalSecurityEngine.WebBase.WebScanResult result = results.Find(r => r.wbType == browser);
			if (result == null)
			{
				return this.SetBrowserStatus(browser, false);
			}
			// A result that already has an item is returned unchanged. Otherwise an item is taken
			// from scanItems, or created, and its Status is overwritten with the result's. For
			// example, a Firefox result with NotInstalled and a Firefox item in scanItems turns
			// that item, in place, into Status NotInstalled with BrowserStatus true.
			if (result.GetWebItem() == null)
			{
				TotalSecurityEngine.WebBase.cWebItem item = (scanItems == null ? null : scanItems.Find(i => i.ExtensionType == browser)) ?? new TotalSecurityEngine.WebBase.cWebItem { ExtensionType = browser };
				item.Status = result.Status;
				// BrowserNotInstalled is the only status that marks the browser unavailable, which
				// sends WebProtectionButton to its not-available dialog.
				item.BrowserStatus = item.Status != TotalSecurityEngine.WebBase.eExtensionStatus.BrowserNotInstalled;
				result.SetWebItem(item);
			}
			return result;
		}

		/// <summary>
		/// Asks the add-on tool to install the browser's extension (state InstalledEnable), then
		/// keeps on the item the state the tool reports.
		/// </summary>
		private void InstallWebExtension(TotalSecurityEngine.WebBase.eBrowserType browser, TotalSecurityEngine.WebBase.eExtensionStatus status, TotalSecurityEngine.WebBase.cWebItem webItem)
		{
			this.GeneralSettings.InstallExtensionForBrowser(browser);
			// The status query must come after the install call; querying first would record the
			// state from before the install.
			webItem.Status = this.GeneralSettings.QuerySingleExtensionStatus(browser, status, false);
		}

		private void InstallExtension(TotalSecurityEngine.WebBase.eBrowserType browserStatus)
		{
			try
			{
				if (WebIEResultDetail == null)
				{
					return;
				}
				_ = (MainWindowViewModel)App.mainWindow.DataContext;
				// InstalledEnable is the state handed to QuerySingleExtensionStatus as the one the
				// install aims for.
				TotalSecurityEngine.WebBase.eExtensionStatus webExtensionStatus = TotalSecurityEngine.WebBase.eExtensionStatus.InstalledEnable;
				Action<TotalSecurityEngine.WebBase.cWebItem> installExtension = delegate(TotalSecurityEngine.WebBase.cWebItem webItem)
				{
					this.InstallWebExtension(browserStatus, webExtensionStatus, webItem);
				};

				// Each case acts only when that browser's detail has an item; Unknown does
				// nothing.
				switch (browserStatus)
				{
				case TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer:
						if (this.WebIEResultDetail.GetWebItem() != null)
						{
							installExtension(this.WebIEResultDetail.GetWebItem());
						}
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.Firefox:
						if (this.WebFFResultDetail.GetWebItem() != null)
						{
							installExtension(this.WebFFResultDetail.GetWebItem());
						}
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome:
						if (this.WebGCResultDetail.GetWebItem() != null)
						{
							installExtension(this.WebGCResultDetail.GetWebItem());
						}
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.Unknown:
						break;
				}
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|InstallExtension|", Ex);
			}
		}

		/// <summary>
		/// Starts the browser so the user can enable the extension there: Firefox opens on
		/// about:addons, and the other two start with no arguments. The stored status is not
		/// re-read here; a later refresh shows the change.
		/// </summary>
		private void EnableExtension(TotalSecurityEngine.WebBase.eBrowserType extType)
		{
			try
			{
				switch (extType)
				{
				case TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer:
						RegionCatalog.Helper.RunProcess("iexplore.exe", string.Empty, false, true, true);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.Firefox:
						RegionCatalog.Helper.RunProcess("firefox.exe", "about:addons", false, true, true);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome:
						RegionCatalog.Helper.RunProcess("chrome.exe", string.Empty, false, true, true);
						break;
				case TotalSecurityEngine.WebBase.eBrowserType.Unknown:
					break;
				}
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|EnableExtension|", Ex);
			}
		}

		/// <summary>
		/// For the clicked browser, a not-available dialog is shown when BrowserStatus is false.
		/// Otherwise the first matching status picks the dialog: NotInstalled asks and then
		/// installs, and InstalledDisable asks and then enables. BrowserNotCompatible and None show
		/// the same outdated key, while InstalledEnable and FrameworkNotFound each show their own
		/// key. Any other status shows nothing. Example: Chrome with InstalledDisable formats
		/// IDS_BROWSER_ENABLE with IDS_GOOGLE_CHROME, and Yes starts chrome.exe.
		/// </summary>
		private void WebProtectionButton(object obj)
		{
			try
			{
				// BrowserKind names Chrome where eBrowserType says GoogleChrome, so each case
				// below maps the kind to the engine's browser type by hand.
				UiEnums.BrowserKind browserKind = EnumIterators.ParseEnum<UiEnums.BrowserKind>(System.Convert.ToString(obj));
				string text = string.Empty;
				switch (browserKind)
				{
				case UiEnums.BrowserKind.InternetExplorer:
						// Expects DisplayWebResults to have set this detail with an item. If not,
						// the dereference throws and the outer catch logs it.
						if (this.WebIEResultDetail.GetWebItem().BrowserStatus)
						{
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.NotInstalled)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_INSTALL"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									InstallExtension(TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer);
								}
								// A break inside the if leaves the whole switch, so only one
								// dialog is shown per click.
								break;
							}
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledDisable)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_ENABLE"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									EnableExtension(TotalSecurityEngine.WebBase.eBrowserType.InternetExplorer);
								}
								break;
							}
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.BrowserNotCompatible)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledEnable)
							{
								text = string.Format(StringResources.GetString("IDS_ALREADY_BROWSER_INSTALL"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.FrameworkNotFound)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_FRAMEWORK_REQ"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebIEResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.None)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
						}
						else
						{
							// Reached for placeholders from SetBrowserStatus and for results whose
							// status was BrowserNotInstalled.
							text = string.Format(StringResources.GetString("IDS_BROWSER_NOT_AVAILABLE"), StringResources.GetString("IDS_INTERNET_EXPLORER"));
							DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
						}
						break;
				// Same status chain as above, with the Firefox name key and browser type.
				case UiEnums.BrowserKind.Firefox:
						if (this.WebFFResultDetail.GetWebItem().BrowserStatus)
						{
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.NotInstalled)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_INSTALL"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									InstallExtension(TotalSecurityEngine.WebBase.eBrowserType.Firefox);
								}
								break;
							}
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledDisable)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_ENABLE"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									EnableExtension(TotalSecurityEngine.WebBase.eBrowserType.Firefox);
								}
								break;
							}
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.BrowserNotCompatible)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledEnable)
							{
								text = string.Format(StringResources.GetString("IDS_ALREADY_BROWSER_INSTALL"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.FrameworkNotFound)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_FRAMEWORK_REQ"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebFFResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.None)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
						}
						else
						{
							text = string.Format(StringResources.GetString("IDS_BROWSER_NOT_AVAILABLE"), StringResources.GetString("IDS_MOZILA_FIREFOX"));
							DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
						}
						break;
				// Same status chain again, for Chrome.
				case UiEnums.BrowserKind.Chrome:
						if (this.WebGCResultDetail.GetWebItem().BrowserStatus)
						{
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.NotInstalled)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_INSTALL"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									InstallExtension(TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome);
								}
								break;
							}
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledDisable)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_ENABLE"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								if (DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.YesNo, false, false) == DialogResult.Yes)
								{
									EnableExtension(TotalSecurityEngine.WebBase.eBrowserType.GoogleChrome);
								}
								break;
							}
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.BrowserNotCompatible)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.InstalledEnable)
							{
								text = string.Format(StringResources.GetString("IDS_ALREADY_BROWSER_INSTALL"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.FrameworkNotFound)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_FRAMEWORK_REQ"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
							if (this.WebGCResultDetail.GetWebItem().Status == TotalSecurityEngine.WebBase.eExtensionStatus.None)
							{
								text = string.Format(StringResources.GetString("IDS_BROWSER_OUTDATE"), StringResources.GetString("IDS_GOOGLE_CHROME"));
								DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
								break;
							}
						}
						else
						{
							text = string.Format(StringResources.GetString("IDS_BROWSER_NOT_AVAILABLE"), StringResources.GetString("IDS_GOOGLE_CHROME"));
							DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), text, MessageButtons.OK, false, false);
						}
						break;
				}
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|WebProtectionButton|", Ex);
			}
		}

		private void WebProtectionCollapseVisible(object obj)
		{
			try
			{
				// Keeps no visibility state itself; the parsed value goes to
				// MainWindowViewModel.SetWebProtectionVisibility, called through the application
				// dispatcher.
				ProtectionEnums.PanelVisibility visibility = EnumIterators.ParseEnum<ProtectionEnums.PanelVisibility>(System.Convert.ToString(obj));
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate
				{
					((MainWindowViewModel)App.mainWindow.DataContext).SetWebProtectionVisibility(visibility);
				}));
			}
			catch (Exception Ex)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|WebProtection_CollapesVisable", Ex);
			}
		}
	}
}
