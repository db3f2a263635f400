/*
 * Backs the action center screen. It fetches action-center details through an UpgradeManager and
 * splits them into registered and unregistered card lists sorted by warning. From these it derives
 * counters, footer texts and a risk visibility state, all pushed to bindings through
 * property-change notifications. A refresh shows the main window's loader and disables the buttons
 * until it ends, and list and counter updates are marshalled to the application dispatcher. A
 * selection step can then merge enabled offer apps found installed on the machine into the front
 * of the unregistered list. Clicks on a card open a link, launch an installed app or offer a
 * download, depending on registration and the card's flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;


namespace TotalSecurity.Views
{
	public sealed class ActionCenterViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		public ActionCenterViewModel()
		{
			// An exception in any step ends the constructor quietly, so the steps after it are
			// skipped.
			try
			{
				// IsOsVersion is true only when the reported OS name equals the exact string
				// "Windows 10"; IsWindows10 instead tests the version number.
				if (RegionCatalog.GetOsName() == "Windows 10")
				{
					this.IsOsVersion = true;
				}
				else
				{
					this.IsOsVersion = false;
				}
				this.oActDisplayModelBase = new ActDisplayModel();
				// The worker's handlers are attached here: DoWork performs the first load, and the
				// completion handler does nothing.
				this.loaderWorker.DoWork += new DoWorkEventHandler(this.OnLoaderDoWork);
                this.loaderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnLoaderCompleted);
                // Counters are zeroed on the UI dispatcher, and the status starts at
                // InfectionYellow until something else sets it.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ResetCounters));
				this.eActionCenterStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
			}
			catch (Exception)
			{
			}
		}

		public bool IsVisibleLoader
		{
			get
			{
				return this.isVisibleLoader;
			}
			set
			{
				this.isVisibleLoader = value;
				this.OnPropertyChanged("IsVisibleLoader");
			}
		}

		/// <summary>
		/// Wraps the public ActItems field. Assigning the field directly raises no change
		/// notification, so views only see updates made through this property.
		/// </summary>
		public ObservableCollection<ActDisplayModel> LsActItems
		{
			get
			{
				return this.ActItems;
			}
			set
			{
				this.ActItems = value;
				this.OnPropertyChanged("LsActItems");
			}
		}

		/// <summary>
		/// Holds the registered-product cards. A refresh replaces them only when the details carry
		/// registered items, and clears them when no details come back.
		/// </summary>
		public ObservableCollection<ActDisplayModel> LsActItemsReg
		{
			get
			{
				return this.actItemsReg;
			}
			set
			{
				this.actItemsReg = value;
				this.OnPropertyChanged("LsActItemsReg");
			}
		}

		public bool IsNoItemFound
		{
			get
			{
				return this.isNoItemFound;
			}
			set
			{
				this.isNoItemFound = value;
				this.OnPropertyChanged("IsNoItemFound");
			}
		}

		public ProtectionEnums.WebProtectionState eActionCenterStatus
		{
			get
			{
				return this.actionCenterState;
			}
			set
			{
				this.actionCenterState = value;
				this.OnPropertyChanged("eActionCenterStatus");
			}
		}

		public string ActionCenterStatus
		{
			get
			{
				return this.actionCenterStatus;
			}
			set
			{
				this.actionCenterStatus = value;
				this.OnPropertyChanged("ActionCenterStatus");
			}
		}

		public int TotalProduct
		{
			get
			{
				return this.totalProduct;
			}
			set
			{
				this.totalProduct = value;
				this.OnPropertyChanged("TotalProduct");
			}
		}

		public string ProductName
		{
			get
			{
				return this.productName;
			}
			set
			{
				this.productName = value;
				this.OnPropertyChanged("ProductName");
			}
		}

		public int NotInstalledProduct
		{
			get
			{
				return this.notInstalledProduct;
			}
			set
			{
				this.notInstalledProduct = value;
				this.OnPropertyChanged("NotInstalledProduct");
			}
		}

		public bool IsRegistered
		{
			get
			{
				return this.isRegistered;
			}
			set
			{
				this.isRegistered = value;
				this.OnPropertyChanged("IsRegistered");
			}
		}

		public Visibility IsVisibilityAeroButton
		{
			get
			{
				return this.visibilityAeroButton;
			}
			set
			{
				this.visibilityAeroButton = value;
				this.OnPropertyChanged("IsVisibilityAeroButton");
			}
		}

		public int CurentIndex
		{
			get
			{
				return this.currentIndex;
			}
			set
			{
				this.currentIndex = value;
				this.OnPropertyChanged("CurentIndex");
			}
		}

		public bool IsSelectedFirst
		{
			get
			{
				return this.SelectedFirst;
			}
			set
			{
				this.SelectedFirst = value;
				this.OnPropertyChanged("IsSelectedFirst");
			}
		}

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

		public Visibility[] IsVisible
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
				this.OnPropertyChanged("IsVisible");
			}
		}

		public string FooterIcon
		{
			get
			{
				return this.footerIcon;
			}
			set
			{
				this.footerIcon = value;
				this.OnPropertyChanged("FooterIcon");
			}
		}

		public string FooterTitle
		{
			get
			{
				return this.footerTitle;
			}
			set
			{
				this.footerTitle = value;
				this.OnPropertyChanged("FooterTitle");
			}
		}

		public string FooterTitleDesc
		{
			get
			{
				return this.footerTitleDesc;
			}
			set
			{
				this.footerTitleDesc = value;
				this.OnPropertyChanged("FooterTitleDesc");
			}
		}

		public string FooterDtl1
		{
			get
			{
				return this.footerDtl1;
			}
			set
			{
				this.footerDtl1 = value;
				this.OnPropertyChanged("FooterDtl1");
			}
		}

		public string FooterDtl2
		{
			get
			{
				return this.footerDtl2;
			}
			set
			{
				this.footerDtl2 = value;
				this.OnPropertyChanged("FooterDtl2");
			}
		}

		public string FooterDtl3
		{
			get
			{
				return this.footerDtl3;
			}
			set
			{
				this.footerDtl3 = value;
				this.OnPropertyChanged("FooterDtl3");
			}
		}

		public string FooterLeftImage
		{
			get
			{
				return this.footerLeftImage;
			}
			set
			{
				this.footerLeftImage = value;
				this.OnPropertyChanged("FooterLeftImage");
			}
		}

		/// <summary>
		/// True for any OS major version above 6, independent of the name check behind IsOsVersion.
		/// </summary>
		public bool IsWindows10
		{
			get
			{
				return Environment.OSVersion.Version.Major > 6;
			}
		}

		public bool IsOsVersion
		{
			get
			{
				return this.isOsVersion;
			}
			set
			{
				this.isOsVersion = value;
				this.OnPropertyChanged("IsOsVersion");
			}
		}

		public bool IsNoItemFoundI
		{
			get
			{
				return this.isNoItemFoundI;
			}
			set
			{
				this.isNoItemFoundI = value;
				this.OnPropertyChanged("IsNoItemFoundI");
			}
		}

		/// <summary>
		/// The setter raises no notification; the constructor assigns a fresh ActDisplayModel.
		/// </summary>
		public ActDisplayModel oActDisplayModelBase
		{
			get
			{
				return this.actDisplayModelBase;
			}
			set
			{
				this.actDisplayModelBase = value;
			}
		}

		/// <summary>
		/// Each read builds a new DelegateCommand. All three commands use the same CanExecute
		/// value, so they are enabled or disabled together.
		/// </summary>
		public ICommand IsClickedInstalled
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.OnClickedInstalled), new Predicate<object>(this.CanExecuteClickedInstalled));
			}
		}

		public ICommand ActionCenterRefreshCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.RefreshActionCenter), new Predicate<object>(this.CanExecuteRefresh));
			}
		}

		public ICommand ActionAnimation_LeftToRight_Command
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.ToggleLoader), new Predicate<object>(this.CanExecuteAnimation));
			}
		}

		private void OnLoaderDoWork(object e, DoWorkEventArgs f)
		{
			try
			{
				// Loads only when neither list has been set yet, so later runs of the worker do
				// nothing. After a load that found items, selection index 1 merges installed offer
				// apps in.
				bool flag = this.LsActItems == null && this.LsActItemsReg == null;
				if (flag)
				{
					this.RefreshActionCenter(null);
					bool flag2 = !this.IsNoItemFound;
					if (flag2)
					{
						this.ApplySelectionIndex(1);
					}
				}
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("ToolBoxViewModel|InitData|", x);
			}
		}

		private void OnLoaderCompleted(object e, RunWorkerCompletedEventArgs f)
		{
		}

		private void ToggleLoader(object e)
		{
			try
			{
				// The argument is parsed as an ItemAlignment. Left shows the main window's loader
				// and any other value hides it; parse or dispatch errors are logged.
				ProtectionEnums.ItemAlignment x = EnumIterators.ParseEnum<ProtectionEnums.ItemAlignment>(Convert.ToString(e));
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
				{
					((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(x == ProtectionEnums.ItemAlignment.Left, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
				}));
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|WebProtection_CollapesVisable", x);
			}
		}

		public void RefreshActionCenter(object e)
		{
			cActCenterDetails details = null;
			UpgradeManager clientFunction = null;
			try
			{
				// Registered means the registration status is Registered and the shortcut option
				// equals 1. This flag later decides whether a card click just opens the link.
				this.IsRegistered = (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetShortcutOption() == 1);
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate ()
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(true, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
                }));
				// Buttons stop responding to hits while loading. The finally block turns them back
				// on and hides the loader even when the fetch throws.
				this.IsHitVisableButton = false;
				clientFunction = new UpgradeManager();
				details = clientFunction.GetActionCenterDetails();
				bool flag = details != null;
				if (flag)
				{
					// Dispatcher.Invoke is synchronous, so the list and counter updates finish on
					// the UI thread before the finally block hides the loader. Background priority
					// lets higher-priority dispatcher work run first.
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
					{
						bool flag2 = details.Registered != null && details.Registered.Count > 0;
						if (flag2)
						{
							// Items are sorted by Warning descending before wrapping, then cards
							// whose CardVisibility is false are dropped, keeping the sort order.
							this.LsActItemsReg = new ObservableCollection<ActDisplayModel>(from i in details.Registered
							orderby i.Warning descending
							select new ActDisplayModel(i) into y
							where y.CardVisibility
							select y);
						}
						// Unregistered items are rebuilt on every refresh with the same sort and
						// filter; an empty result sets IsNoItemFound.
						this.LsActItems = new ObservableCollection<ActDisplayModel>(from i in details.UnRegistered
						orderby i.Warning descending
						select new ActDisplayModel(i) into x
						where x.CardVisibility
						select x);
						this.IsNoItemFound = (this.LsActItems == null || !this.LsActItems.Any<ActDisplayModel>());
						bool flag3 = !this.IsNoItemFound;
						if (flag3)
						{
							// IsNoItemFoundI reflects only the first raw unregistered item's
							// IsInstalled, and keeps its previous value when no cards are shown.
							this.IsNoItemFoundI = (details.UnRegistered != null && details.UnRegistered.Count > 0 && details.UnRegistered.FirstOrDefault().IsInstalled);
						}
						// These counts use the raw items' CardVisibility, while
						// NotInstalledProduct below counts the built card lists. For example, 2
						// visible registered and 3 visible unregistered items give TotalProduct 5
						// at this point.
						int regcount = (from i in details.UnRegistered
						where i.CardVisibility
						select i).ToList<cActCenterItem>().Count;
						int count = (from i in details.Registered
						where i.CardVisibility
						select i).ToList<cActCenterItem>().Count;
						this.TotalProduct = regcount + count;
						// NotInstalledProduct is the sum of both card lists. A registered list
						// left over from an earlier refresh is still counted when this refresh had
						// none.
						this.NotInstalledProduct = 0;
						bool flag4 = this.LsActItemsReg != null;
						if (flag4)
						{
							this.NotInstalledProduct = this.LsActItemsReg.Count<ActDisplayModel>();
						}
						bool flag5 = this.LsActItems != null;
						if (flag5)
						{
							this.NotInstalledProduct += this.LsActItems.Count<ActDisplayModel>();
						}
						bool flag6 = details.TextList != null && details.TextList.Count > 0;
						if (flag6)
						{
							// Each footer text is the first TextList entry with the matching Name,
							// or null if absent. Footer and colour state are only touched when
							// TextList has entries.
							this.FooterIcon = (from i in details.TextList
							where i.Name == "Icon"
							select i.Text).FirstOrDefault<string>();
							this.FooterTitle = (from i in details.TextList
							where i.Name == "Title"
							select i.Text).FirstOrDefault<string>();
							this.FooterTitleDesc = (from i in details.TextList
							where i.Name == "TitleDescription"
							select i.Text).FirstOrDefault<string>();
							this.FooterDtl1 = (from i in details.TextList
							where i.Name == "Detail1"
							select i.Text).FirstOrDefault<string>();
							this.FooterDtl2 = (from i in details.TextList
							where i.Name == "Detail2"
							select i.Text).FirstOrDefault<string>();
							this.FooterDtl3 = (from i in details.TextList
							where i.Name == "Detail3"
							select i.Text).FirstOrDefault<string>();
							this.FooterLeftImage = (from i in details.TextList
							where i.Name == "LeftImage"
							select i.Text).FirstOrDefault<string>();
							bool flag7 = details.ColorDetails != null && details.ColorDetails.Count > 0;
							if (flag7)
							{
								// The fallback warning comes from the first entry with Value of 2
								// or more. The entry used is the first with Value of 1 or less, or
								// else a new one carrying that fallback warning. Example: entries
								// {3, Risk} and {5, Infected} have no low entry, so Risk is used.
								Warning warning = details.ColorDetails.Where((cPriceDetail d) => d.Value >= 2).Select((cPriceDetail d) => d.Warning).FirstOrDefault();
								cPriceDetail cpriceDetail;
								if ((cpriceDetail = details.ColorDetails.FirstOrDefault((cPriceDetail d) => d.Value <= 1)) == null)
								{
									cpriceDetail = new cPriceDetail
									{
										Warning = warning
									};
								}
								cPriceDetail cPriceDetail2 = cpriceDetail;
								// Norisk, Infected and Risk map to their VisibilityStates arrays;
								// any other Warning gives Unknown.
								this.IsVisible = ((cPriceDetail2.Warning == Warning.Norisk) ? ProtectionEnums.VisibilityStates.NoRisk : ((cPriceDetail2.Warning == Warning.Infected) ? ProtectionEnums.VisibilityStates.Infected : ((cPriceDetail2.Warning == Warning.Risk) ? ProtectionEnums.VisibilityStates.Risk : ProtectionEnums.VisibilityStates.Unknown)));
							}
						}
						// TotalProduct ends as the unregistered card count, replacing the sum set
						// above.
						this.TotalProduct = this.LsActItems.Count;
					}));
				}
				else
				{
					// Without details, the unregistered list is left as it was while the
					// registered list is cleared.
					this.IsNoItemFound = true;
					this.LsActItemsReg = null;
					this.IsNoItemFoundI = false;
				}
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("ActionCenterViewModel|InitData|", x);
			}
			finally
			{
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate ()
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
                }));
                this.IsHitVisableButton = true;
				clientFunction = null;
			}
		}

		/// <summary>
		/// Only ActDisplayModel arguments are handled. Registered users go straight to the card's
		/// link. Otherwise an installed app is launched, a browser-only card opens its link, and
		/// any other card asks through the offer dialog before downloading.
		/// </summary>
		private void OnClickedInstalled(object e)
		{
			try
			{
				bool flag = e is ActDisplayModel;
				if (flag)
				{
					if (this.IsRegistered)
					{
						bool flag2 = e != null;
						if (flag2)
						{
							Process.Start(((ActDisplayModel)e).SLinkUrl);
						}
					}
					else
					{
						bool flag3 = false;
						bool flag4 = e != null;
						if (flag4)
						{
							flag3 = ((ActDisplayModel)e).OpenInBrowser;
							bool installStatus = ((ActDisplayModel)e).InstallStatus;
							if (installStatus)
							{
								this.LaunchInstalledApp((ActDisplayModel)e);
							}
							else if (flag3)
							{
								Process.Start(((ActDisplayModel)e).SLinkUrl);
							}
							else
							{
								bool flag5 = DialogNotifier.ShowOfferAppDialog((ActDisplayModel)e);
								if (flag5)
								{
									((ActDisplayModel)e).IsClickedButton = true;
                                    // The download runs on a pool thread. The continuation is
                                    // scheduled on the synchronization context current at click
                                    // time; when clicked from the UI this is the dispatcher, so
                                    // the popup opens on the UI thread.
                                    System.Threading.Tasks.Task.Factory.StartNew(delegate ()
                                    {
                                        return (e as ActDisplayModel).DownLoadData();
                                    }).ContinueWith(delegate (System.Threading.Tasks.Task<eDownloadStatus> x)
                                    {
                                        // The download popup appears only for Success. Other
                                        // results are only logged.
                                        RegionCatalog.Logger.LogInfo("<- {0} ->", new object[] { x.Result });
                                        if (x.Result == eDownloadStatus.Success)
                                        {
                                            // The chosen card is stored in the static
                                            // SelectedOffer before the modal popup, owned by the
                                            // main window, is opened.
                                            UpgradeManager.SelectedOffer = e as ActDisplayModel;
                                            PopupDownload ld = new PopupDownload();
                                            ld.Owner = Application.Current.MainWindow;
                                            ld.ResizeMode = ResizeMode.NoResize;
                                            ld.ShowDialog();
                                        }
                                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                                }
							}
						}
					}
				}
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("ActionCenterViewModel|ClickedInstalled|", x);
			}
		}

		/// <summary>
		/// Behaves the same as ToggleLoader: Left shows the loader and other values hide it.
		/// </summary>
		private void CollapseVisible(object e)
		{
			try
			{
				ProtectionEnums.ItemAlignment x = EnumIterators.ParseEnum<ProtectionEnums.ItemAlignment>(Convert.ToString(e));
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
				{
					((MainWindowViewModel)App.mainWindow.DataContext).ShowHideLoader(x == ProtectionEnums.ItemAlignment.Left, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
				}));
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("WebProtectionViewModel|WebProtection_CollapesVisable", x);
			}
		}

		/// <summary>
		/// Only a boxed int argument does anything. A value of 1 sets IsSelectedFirst and any other
		/// number clears it, and both cases then merge installed offer apps into the unregistered
		/// list.
		/// </summary>
		public void ApplySelectionIndex(object e)
		{
			ActDisplayModel item = null;
			try
			{
				RegionCatalog.Logger.LogInfo("LoadDescription: {0}", new object[]
				{
					Convert.ToString(e)
				});
				bool flag = e is int;
				if (flag)
				{
					int num = (int)e;
					bool flag2 = num == 1;
					if (flag2)
					{
						this.IsSelectedFirst = true;
					}
					else
					{
						this.IsSelectedFirst = false;
					}
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate ()
                    {
                        // Candidates are the enabled Left-aligned offer apps from the product
                        // settings; nothing changes when none are enabled.
                        IEnumerable<ActDisplayModel> list = from w in (SettingsRegistry.GetSetting("ProductSettings") as ProductSettingsStore).GetOfferApps(ProtectionEnums.ItemAlignment.Left, true, false)
                                               where w.Enabled == true
                                               select w;

                        if (list.Any())
                        {
                            // Each installed exe path whose file name matches a candidate's
                            // SExeName, ignoring case, becomes a new card copying that candidate's
                            // fields, with the image resource encoded as base64. The query is
                            // deferred, so Any, All and ToList below each run it again, with fresh
                            // tags and path lookups.
                            IEnumerable<ActDisplayModel> source = from path in PathHelper.GetInstalledExePaths()
                                                     where list.Any((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase))
                                                     select new ActDisplayModel
                                                     {
                                                         SObjectTag = LockHelper.NewTag(true),
                                                         IsInstalled = new bool?(true),
                                                         Id = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).Id,
                                                         AppExePath = PathHelper.ToPathList(path),
                                                         SAppName = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SAppName,
                                                         SIndicator = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SIndicator,
                                                         SLinkUrl = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SLinkUrl,
                                                         SWebsite = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SWebsite,
                                                         SExeName = list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SExeName,
                                                         SImage = Convert.ToBase64String(Resources2.GetResourceManager().GetObject(list.First((ActDisplayModel app) => app.SExeName.Equals(Path.GetFileName(path), StringComparison.CurrentCultureIgnoreCase)).SImage) as byte[])
                                                     };

                            if (source.Any<ActDisplayModel>())
                            {
                                // Existing cards with the same Id as a found app are removed, then
                                // the found cards are inserted at index 0 one by one, so they end
                                // up in reverse order: found A then B gives B, A, followed by the
                                // rest.
                                this.LsActItems = new ObservableCollection<ActDisplayModel>(this.LsActItems.Where((ActDisplayModel existing) => source.All((ActDisplayModel d) => d.Id != existing.Id)).ToList<ActDisplayModel>());
                                source.ToList<ActDisplayModel>().ForEach(delegate (ActDisplayModel added)
                                {
                                    this.LsActItems.Insert(0, added);
                                });
                                // NotInstalledProduct becomes the new unregistered card count,
                                // dropping the registered count added during refresh.
                                this.NotInstalledProduct = this.LsActItems.Count;
                            }
                        }
                    }));
				}
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("ActionCenterViewModel|LoadDescription|", x);
			}
			finally
			{
				if (item != null)
				{
					item = null;
				}
			}
		}

		/// <summary>
		/// Starts the first listed exe path that exists, or else opens the card's website. A card
		/// with no path list does nothing, and failures are logged.
		/// </summary>
		private void LaunchInstalledApp(ActDisplayModel e)
		{
			try
			{
				bool flag = e.AppExePath != null;
				if (flag)
				{
					string text = e.AppExePath.FirstOrDefault((string path) => FileExistenceChecker.FileExists(path));
					bool flag2 = !string.IsNullOrEmpty(text);
					if (flag2)
					{
						Process.Start(text);
					}
					else
					{
						Process.Start(e.SWebsite);
					}
				}
			}
			catch (Exception x)
			{
				RegionCatalog.Logger.LogError("ToolBoxViewModel|LaunchInstalledApp|", x);
			}
		}

		private bool CanExecuteClickedInstalled(object e)
		{
			return this.CanExecute;
		}

		private bool CanExecuteRefresh(object e)
		{
			return this.CanExecute;
		}

		private bool CanExecuteAnimation(object e)
		{
			return this.CanExecute;
		}

		private void ResetCounters()
		{
			this.TotalProduct = 0;
			this.NotInstalledProduct = 0;
		}

		private bool isVisibleLoader;

		public ObservableCollection<ActDisplayModel> ActItems;

		private ObservableCollection<ActDisplayModel> actItemsReg;

		private bool isNoItemFound;

		private ProtectionEnums.WebProtectionState actionCenterState;

		private string actionCenterStatus;

		private int totalProduct;

		private string productName;

		private int notInstalledProduct;

		private bool isRegistered;

		private Visibility visibilityAeroButton = Visibility.Collapsed;

		private int currentIndex;

		/// <summary>
		/// Public backing field for IsSelectedFirst; writes made to it directly raise no
		/// notification.
		/// </summary>
		public bool SelectedFirst;

		private Visibility[] visible;

		private string footerIcon;

		private string footerTitle;

		private string footerTitleDesc;

		private string footerDtl1;

		private string footerDtl2;

		private string footerDtl3;

		private string footerLeftImage;

		private bool isOsVersion;

		private bool isNoItemFoundI;

		private bool isHitVisableButton;

		/// <summary>
		/// Its DoWork handler runs on a pool thread, which is why the refresh marshals its updates
		/// through the dispatcher.
		/// </summary>
		internal BackgroundWorker loaderWorker = new global::System.ComponentModel.BackgroundWorker();

		private ActDisplayModel actDisplayModelBase;
	}
}
