/*
 * Handles license key activation and free-plan saving, builds the bottom-bar subscription text
 * from registration state, switches between main tabs, loads plan prices, starts and stops the
 * firewall, passes connection and USB progress callbacks on to delegate fields, detects new
 * drives, and drives the custom firewall database update cycle. Shared state lives in
 * RegionCatalog.Registration (details and FreePlan), in static AppHost fields such as PlanPrices,
 * PlanPrice and HasFreePlan, and in the view model's background workers and timers.
 * LoadFreeTrialPrice fills AppHost.PlanPrices, which LoadPlanPrice and UpdatePlanForHalf then
 * read, so it must run first. SaveFreePlanToRegistry writes the plan and clears
 * Registration.FreePlan; UpdateBottomStatus reloads it before reading it. Most methods catch and
 * log exceptions instead of passing them on, so failures show up only in the log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using TotalSecurity.ActService;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.InAppSDK;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Utility;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel
	{
		/// <summary>
		/// Sends the key online with ManualActivation and returns true only for KeyActive,
		/// KeyRegisterSuccess or KeyAlreadyRegisteredGood. KeyInvalid and KeyExpired refresh
		/// registration and UI but return false. Any other status matches no case, does nothing and
		/// returns false.
		/// </summary>
		public bool ActivateKey(string key, bool skipSave, bool showNotification, bool showMainWindow, bool startShields)
		{
			bool flag = false;
			try
			{
				if (showMainWindow)
				{
					this.ShowMainWindow();
				}
				ActService.cServEnumseKeyStatus cServEnumseKeyStatus = LicenseManager.Instance.InstallActivationKeyOnline(key, ActivationKeyCode.ManualActivation);
				switch (cServEnumseKeyStatus)
				{
				case ActService.cServEnumseKeyStatus.KeyInvalid:
				case ActService.cServEnumseKeyStatus.KeyExpired:
					// Only an expired key sets the "fts" value; an invalid key skips it but still
					// reloads below.
					if (cServEnumseKeyStatus == ActService.cServEnumseKeyStatus.KeyExpired)
					{
						RegionCatalog.SetRegistryValue<int>("fts", 1, RegistryValueKind.DWord);
					}
					// Registration is reloaded before GetRegStatus is read, so the trial flag
					// below reflects the server's answer and not the cached state.
					RegionCatalog.Registration.Reload();
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ExecuteRestorePointActionAlt));
					this.UpdateMainMenuTab(this.currentScreen);
					// The trial flag is false only when the reloaded status is Registered; every
					// other status marks the config as trial.
					if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
					{
						AppGlobals.Config.UpdateTrailStatus(false);
					}
					else
					{
						AppGlobals.Config.UpdateTrailStatus(true);
					}
					break;
				case ActService.cServEnumseKeyStatus.KeyActive:
				case ActService.cServEnumseKeyStatus.KeyRegisterSuccess:
				case ActService.cServEnumseKeyStatus.KeyAlreadyRegisteredGood:
					// The flag is set before the remaining steps, so an exception later in this
					// branch is logged and the method still returns true.
					flag = true;
					RegionCatalog.SetRegistryValue<int>("fts", 1, RegistryValueKind.DWord);
					RegionCatalog.Logger.LogInfo("TD Key Activated : {0}", new object[] { "Success" });
					// The reload comes before StartAllShields and before the status check, so both
					// see the newly activated registration.
					RegionCatalog.Registration.Reload();
					if (startShields)
					{
						this.StartAllShields(false);
					}
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ExecuteRestorePointAction));
					this.UpdateMainMenuTab(this.currentScreen);
					if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
					{
						AppGlobals.Config.UpdateTrailStatus(false);
					}
					else
					{
						AppGlobals.Config.UpdateTrailStatus(true);
					}
					if (showNotification)
					{
						LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierSTPostReg, cEnums.DiscountLevel.Unknown, null, null);
					}
					// skipSave gates only the shortcut move; the registry write, reload, shields
					// and notification above happen either way.
					if (!skipSave)
					{
						RegionCatalog.Helper.MoveShortcutByRegistration();
					}
					break;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ActivateManually|", ex);
			}
			return flag;
		}

		/// <summary>
		/// Copies the given plan into a fresh FreePlanDetails, using levelCode as its status code,
		/// works out the expiry, serializes it and saves it through Registration, then clears
		/// Registration.FreePlan.
		/// </summary>
		internal void SaveFreePlanToRegistry(FreePlanDetails planDetails, DateTime expiryDate, bool useDefaultExpiry, bool option, short levelCode, bool extraOption)
		{
			try
			{
				// Default validity in days: 0 when the subscription has expired, 7 for key type 2,
				// 30 otherwise. For example, with key type 2 and a start date D, the default
				// expiry is D plus 7 days; when expired, the expiry equals the start date.
				int num = 0;
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
				{
					num = 0;
				}
				else if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
				{
					num = 7;
				}
				else
				{
					num = 30;
				}
				// A new object replaces any loaded plan, so no fields from an earlier FreePlan
				// carry over.
				RegionCatalog.Registration.FreePlan = new FreePlanDetails();
				RegionCatalog.Registration.FreePlan.SetPlanName("");
				RegionCatalog.Registration.FreePlan.SetActivationCode(planDetails.GetActivationCode());
				RegionCatalog.Registration.FreePlan.SetLicenseKey(planDetails.GetLicenseKey());
				RegionCatalog.Registration.FreePlan.SetStartDate(planDetails.GetStartDate());
				RegionCatalog.Registration.FreePlan.SetDaysValid(planDetails.GetDaysValid());
				RegionCatalog.Registration.FreePlan.SetPlanCode(planDetails.GetPlanCode());
				RegionCatalog.Registration.FreePlan.SetStatusCode(levelCode);
				RegionCatalog.Registration.FreePlan.SetContactEmail(planDetails.GetContactEmail());
				// When useDefaultExpiry is false, the caller's expiryDate is stored unchanged and
				// the computed day count is ignored.
				if (useDefaultExpiry)
				{
					RegionCatalog.Registration.FreePlan.SetExpiryDate(planDetails.GetStartDate().AddDays((double)num));
				}
				else
				{
					RegionCatalog.Registration.FreePlan.SetExpiryDate(expiryDate);
				}
				// The plan is always saved as inactive with zero days left. IsTrial is false
				// unless the subscription-expired check below turns it on.
				RegionCatalog.Registration.FreePlan.SetDaysLeft(0);
				RegionCatalog.Registration.FreePlan.SetIsActive(false);
				RegionCatalog.Registration.FreePlan.SetIsTrial(false);
				// The five values fill the placeholders in order: days valid, license key, start
				// date, plan code and expiry date.
				RegionCatalog.Logger.LogInfo("User PDL-CD Are : OID-{0}, CustomerEmail-{1}, OrderDate-{2}, PlanId-{3}, NextRenewalCheckDate-{4}", new object[]
				{
					RegionCatalog.Registration.FreePlan.GetDaysValid(),
					RegionCatalog.Registration.FreePlan.GetLicenseKey(),
					RegionCatalog.Registration.FreePlan.GetStartDate(),
					RegionCatalog.Registration.FreePlan.GetPlanCode(),
					RegionCatalog.Registration.FreePlan.GetExpiryDate()
				});
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
				{
					RegionCatalog.Registration.FreePlan.SetIsTrial(true);
				}
				// After saving, FreePlan is set to null, so later readers must call LoadFreePlan
				// to see the saved plan.
				byte[] b = BinarySerializer.Serialize(RegionCatalog.Registration.FreePlan);
				RegionCatalog.Registration.SaveFreePlan(b);
				RegionCatalog.Registration.FreePlan = null;
				RegionCatalog.Helper.MoveShortcutByRegistration();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SetFreePlanInRegistry|", ex);
			}
		}

		/// <summary>
		/// First resets the bottom-bar flags to the "activation needed" defaults. It then sets
		/// ActivationStatus and the flags for each registration status, and finally copies the
		/// results into AccessSettings and FirewallViewModel.
		/// </summary>
		internal void UpdateBottomStatus()
		{
			try
			{
				// These defaults assume an unactivated product; only the Registered branches below
				// clear them.
				this.IsStartupManager_RedIconMove = true;
				this.RedIconCount = 1;
				this.IsShowActivateNow = true;
				this.oOfferType = cEnumsAll.OfferKind.NoOffer;
				this.IsShowRecommendedButton = true;
				this.oOfferDiscount = cEnums.DiscountLevel.Unknown;
				// The support icon is hidden only when the country code, lowercased, is "in".
				this.IsShowSupportIcon = (AppHost.GetCountryCode(true).ToLower() != "in");
				// The saved free plan is loaded here so the FreePlan checks below see what
				// SaveFreePlanToRegistry last wrote.
				RegionCatalog.Registration.LoadFreePlan();
				string text = string.Empty;
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
				{
					// A registered key of type 2 is still shown with the trial wording.
					if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
					{
						text = StringResources.GetString("IDS_TRIAL_VERSION");
						// An inactive plan with status code 2 hides "Activate Now" and the red
						// icon and shows the subscribed text instead of a day count.
						if (RegionCatalog.Registration.FreePlan != null && !RegionCatalog.Registration.FreePlan.GetIsActive() && RegionCatalog.Registration.FreePlan.GetStatusCode() == 2)
						{
							this.IsShowActivateNow = false;
							this.IsStartupManager_RedIconMove = false;
							this.ActivationStatus = string.Format("{0} {1}", StringResources.GetString("IDS_ACTIVATION"), StringResources.GetString("IDS_SUBSCRIBED"));
						}
						else
						{
							// Status code 1 turns off auto-renew and saves the details before the
							// day count is shown.
							if (RegionCatalog.Registration.FreePlan != null && RegionCatalog.Registration.FreePlan.GetStatusCode() == 1)
							{
								RegionCatalog.Registration.GetDetails().SetIsAutoRenew(false);
								RegionCatalog.Registration.SaveDetails(RegionCatalog.Registration.GetDetails());
							}
							// At one day or fewer the singular format is used. For example, 1
							// remaining uses IDS_ACTIVATIONSTATUSSINGLE and 5 uses
							// IDS_ACTIVATIONSTATUS; both get the trial text and the day count.
							if (RegionCatalog.Registration.GetDetails().GetDaysRemaining() <= 1)
							{
								this.ActivationStatus = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUSSINGLE"), text, RegionCatalog.Registration.GetDetails().GetDaysRemaining());
							}
							else
							{
								this.ActivationStatus = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUS"), text, RegionCatalog.Registration.GetDetails().GetDaysRemaining());
							}
						}
					}
					else
					{
						// Any key type other than 2 counts as a full license: no activation
						// prompt, no red icon, and registered flags set.
						this.IsShowActivateNow = false;
						text = StringResources.GetString("IDS_LICENSE");
						this.ActivationStatus = StringResources.GetString("IDS_REGISTERDVERSION");
						this.IsStartupManager_RedIconMove = false;
						this.RedIconCount = 0;
						this.FirewallViewModel.IsRegisteredVersion = true;
						this.IsRegisteredVersion = true;
					}
				}
				else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Trial)
				{
					text = StringResources.GetString("IDS_TRIAL_VERSION");
					this.ActivationStatus = text;
					this.AccessSettings.SetOverviewStatus(RegionCatalog.Settings.OnAccessOn, AppHost.InfectionCount);
				}
				else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
				{
					// When expired, key type 2 shows the trial-expired text. Any other key type
					// shows subscription-expired and also saves auto-renew as off.
					if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
					{
						text = StringResources.GetString("IDS_TRIALEXPIRED");
						this.ActivationStatus = text;
					}
					else
					{
						text = StringResources.GetString("IDS_SUBSCRIPTION_EXPIRED");
						this.ActivationStatus = text;
						RegionCatalog.Registration.GetDetails().SetIsAutoRenew(false);
						RegionCatalog.Registration.SaveDetails(RegionCatalog.Registration.GetDetails());
					}
					this.AccessSettings.SetOverviewStatus(RegionCatalog.Settings.OnAccessOn, AppHost.InfectionCount);
				}
				else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.TrialExpired)
				{
					text = StringResources.GetString("IDS_TRIALEXPIRED");
					this.ActivationStatus = text;
				}
				// A status that matches none of the branches leaves ActivationStatus at its
				// previous value, and that value is copied to AccessSettings here.
				this.AccessSettings.RefreshRecommendedAction();
				this.AccessSettings.SubscriptionStatus = this.ActivationStatus;
				// GetIsRegistered overwrites the IsRegisteredVersion values set in the Registered
				// branch above.
				this.FirewallViewModel.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetIsRegistered();
				this.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetIsRegistered();
				// AccessSettings sees a registered version only for Registered status with key
				// type 1; a registered type 2 key gets false.
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
				{
					this.AccessSettings.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetIsRegistered();
				}
				else
				{
					this.AccessSettings.IsRegisteredVersion = false;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SetBottomStatus|", ex);
			}
		}

		/// <summary>
		/// While the loader is shown, hit testing is turned off so the window ignores input. Hiding
		/// turns it back on for both the window and its grids. The loader itself runs on the UI
		/// dispatcher.
		/// </summary>
		internal void ShowHideLoader(bool show, string text)
		{
			LoaderContext loaderContext = new LoaderContext();
			loaderContext.displayText = text;
			loaderContext.viewModel = this;
			try
			{
				if (show)
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(loaderContext.ShowLoader));
					WindowUtils.SetHitTestVisible(false);
				}
				else
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(loaderContext.HideLoader));
					WindowUtils.SetHitTestVisible(true);
					WindowUtils.SetGridsHitTestVisible(true);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowHideLoader|", ex);
			}
		}

		/// <summary>
		/// Stores the elapsed scan time in the "scntime" registry value and, when last-scan details
		/// exist, also in their TimeTaken.
		/// </summary>
		private void UpdateElapsedTime()
		{
			cLastScanSettings cLastScanSettings = null;
			try
			{
				RegionCatalog.SetRegistryValue<string>("scntime", this.ScanProgress.Time_Elapsed, RegistryValueKind.String);
				cLastScanSettings = RegionCatalog.Settings.GetLastScanDetails();
				if (cLastScanSettings != null)
				{
					cLastScanSettings.TimeTaken = this.ScanProgress.Time_Elapsed;
					RegionCatalog.Settings.SetLastScanDetails(cLastScanSettings);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpdateTimeElasped|", ex);
			}
		}

		public void RefreshOsIconLogo()
		{
			try
			{
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(NoOpEj));
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|OsIconLogo|", ex);
			}
		}

		/// <summary>
		/// The icon count is TotalErrorCount minus (CleanTotalCount plus ExcludeCount); for
		/// example, 10 - (6 + 1) gives 3. Nothing is rendered when there are no last-scan details,
		/// and an exception is logged at info level with its message.
		/// </summary>
		public void CreateCustomIcon2()
		{
			IconRenderer iconRenderer = null;
			cLastScanSettings cLastScanSettings = null;
			try
			{
				cLastScanSettings = RegionCatalog.Settings.GetLastScanDetails();
				if (cLastScanSettings != null)
				{
					iconRenderer = new IconRenderer(cLastScanSettings.TotalErrorCount - (cLastScanSettings.CleanTotalCount + cLastScanSettings.ExcludeCount), ref this.trayIcon);
					iconRenderer.Render(false);
				}
			}
			catch (Exception value)
			{
				RegionCatalog.Logger.LogInfo(string.Format("|CreateCustomIcon()|exception:", new object[0]), value.Message);
			}
		}

		/// <summary>
		/// Each tab opener calls ChangeScreen only when the selected tab differs, so selecting the
		/// current tab again does nothing.
		/// </summary>
		private void OpenOverviewTab(object parameter)
		{
			try
			{
				if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.Home)
				{
					this.ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|IdentityStatusManage|", ex);
			}
		}

		private void OpenIdentityTab(object parameter)
		{
			try
			{
				if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.Identity)
				{
					this.ChangeScreen(cEnumsAll.ScreenAction.Identity, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|IdentityStatusManage|", ex);
			}
		}

		private void OpenWebProtectionTab(object parameter)
		{
			try
			{
				if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.WebProtection)
				{
					this.ChangeScreen(cEnumsAll.ScreenAction.WebProtection, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|WebProtectionTab|", ex);
			}
		}

		/// <summary>
		/// Unlike the other tab openers, this one has no try/catch, so an exception from
		/// ChangeScreen reaches the caller.
		/// </summary>
		private void OpenFirewallTab(object parameter)
		{
			if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.Firewall)
			{
				this.ChangeScreen(cEnumsAll.ScreenAction.Firewall, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
			}
		}

		/// <summary>
		/// Passes the process on to FirewallViewModel; a null view model is skipped silently.
		/// </summary>
		public void LoadFirewallProcess(string process)
		{
			try
			{
				if (this.FirewallViewModel != null)
				{
					this.FirewallViewModel.LoadProcess(process);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|LoadAllFirewallProcess|", ex);
			}
		}

		private void OpenActionCenterTab(object parameter)
		{
			try
			{
				if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.WindowFirewall)
				{
					this.ChangeScreen(cEnumsAll.ScreenAction.ActionCenter, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ActionCenterManage|", ex);
			}
		}

		private void OpenStartupManagerTab(object parameter)
		{
			try
			{
				if (this.SelectedMenuTab != cEnumsAll.MainMenuTab.ManageStartup)
				{
					this.ChangeScreen(cEnumsAll.ScreenAction.StartupManager, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|StartupManagerTab|", ex);
			}
		}

		/// <summary>
		/// Chooses the in-app default plan when PlanAction is InAppDefault and the regular default
		/// plan otherwise, both for the current country code. Returns null on exception.
		/// </summary>
		public PlanInfo GetDefaultPlan()
		{
			PlanInfo result = null;
			try
			{
				cPlanService cPlanService = new cPlanService();
				if (AppHost.PlanAction == cEnumsAll.DeploymentMode.InAppDefault)
				{
					result = cPlanService.SetDefaultInAppPlan(AppHost.GetCountryCode(true));
				}
				else
				{
					result = cPlanService.SetDefaultPlan(AppHost.GetCountryCode(true));
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|GetDefaultPlanPrice|", ex);
			}
			return result;
		}

		/// <summary>
		/// Reads the AppHost.PlanPrices loaded by LoadFreeTrialPrice. If no ex_plan entry passes
		/// IsTrialPlan, FirstOrDefault returns null, the .mprice access throws, the error is logged
		/// and PlanPriceState is not set.
		/// </summary>
		public void LoadPlanPrice(string planId)
		{
			try
			{
				AppHost.PlanPrice = Convert.ToString(AppHost.PlanPrices.ex_plan.FirstOrDefault((Plans z) => IsTrialPlan(z)).mprice);
				// The display amount is the currency followed by the price; for example, currency
				// "$" and price "19.99" give "$19.99".
				string arg = string.Format("{0}{1}", AppHost.PlanPrices.currency, AppHost.PlanPrice);
				// IDS_AVOID_CHARGE_N is used when no free plan exists, IDS_AVOID_CHARGE when one
				// does.
				if (!AppHost.HasFreePlan)
				{
					this.FreeTrialAmount = string.Format(StringResources.GetString("IDS_AVOID_CHARGE_N"), arg);
				}
				else
				{
					this.FreeTrialAmount = string.Format(StringResources.GetString("IDS_AVOID_CHARGE"), arg);
				}
				// PlanPriceState becomes 1 only after the price and text are set without error.
				AppHost.PlanPriceState = 1;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|GetPlanPrice| in call plan service|", ex);
			}
		}

		/// <summary>
		/// Fetches prices for this product and plan and stores them in AppHost.PlanPrices for the
		/// other price methods.
		/// </summary>
		public void LoadFreeTrialPrice(string planId)
		{
			cPlanService cPlanService = new cPlanService();
			try
			{
				AppHost.PlanPrices = cPlanService.GetPlanPrice(AppHost.GetProductCode(), planId);
				// A non-empty free_plan list sets HasFreePlan and takes the price from it;
				// otherwise the price comes from the first regular plan passing IsNotTrialPlan.
				if (AppHost.PlanPrices.free_plan != null && AppHost.PlanPrices.free_plan.Count<Plans>() > 0)
				{
					AppHost.HasFreePlan = true;
					AppHost.PlanPrice = Convert.ToString(AppHost.PlanPrices.free_plan.FirstOrDefault((Plans z) => IsTrialPlanAlt(z)).mprice);
				}
				else
				{
					AppHost.HasFreePlan = false;
					AppHost.PlanPrice = Convert.ToString(AppHost.PlanPrices.plan.FirstOrDefault((Plans s) => IsNotTrialPlan(s)).mprice);
				}
				string arg = string.Format("{0}{1}", AppHost.PlanPrices.currency, AppHost.PlanPrice);
				if (!AppHost.HasFreePlan)
				{
					this.FreeTrialAmount = string.Format(StringResources.GetString("IDS_AVOID_CHARGE_N"), arg);
				}
				else
				{
					this.FreeTrialAmount = string.Format(StringResources.GetString("IDS_AVOID_CHARGE"), arg);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|GetPlanPrice| in call plan service|", ex);
			}
		}

		/// <summary>
		/// Stores the matching ex_plan id as the half-price plan, flags it, updates the purchase
		/// nag and runs OpenLanguageOnStart on the UI dispatcher. If no entry matches, the
		/// exception comes before IsHalfPlan is set.
		/// </summary>
		public void UpdatePlanForHalf()
		{
			try
			{
				AppHost.HalfPlanId = AppHost.PlanPrices.ex_plan.FirstOrDefault((Plans a) => IsNotTrialPlanAlt(a)).pdplanid;
				AppHost.IsHalfPlan = true;
				if (this.purchaseNagViewModel != null)
				{
					// IsHalfPlan was set to true on the line above, so this always results in
					// Show.
					this.purchaseNagViewModel.FreeTrailInAPPPriceType = ((!AppHost.IsHalfPlan) ? cEnumsAll.DisplayMode.Hide : cEnumsAll.DisplayMode.Show);
				}
				DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.OpenLanguageOnStart));
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpdatePlanforHalf|", ex);
			}
		}

		/// <summary>
		/// Reads the "plandtls" bytes, deserializes a PlanInfo, copies its action, checkout and
		/// model into AppHost, and mirrors PlanAction into "showpriceplan". Returns null when the
		/// value is missing or cannot be read.
		/// </summary>
		public PlanInfo LoadPlanInfo()
		{
			PlanInfo result = null;
			byte[] array = RegionCatalog.GetRegistryValue<byte[]>("plandtls", null);
			if (array != null)
			{
				try
				{
					result = (PlanInfo)BinarySerializer.Deserialize(array);
					if (result != null)
					{
						AppHost.PlanAction = (cEnumsAll.DeploymentMode)result.action;
						AppHost.Checkout = (cEnumsAll.CheckoutKind)result.checkout;
						// A null model throws here after PlanAction and Checkout are already set;
						// the error is logged and the deserialized result is still returned.
						AppHost.Edition = (cEnumsAll.EditionKind)result.model.Value;
						RegionCatalog.SetRegistryValue<int>("showpriceplan", (int)AppHost.PlanAction, RegistryValueKind.DWord);
					}
				}
				catch (Exception ex)
				{
					RegionCatalog.Logger.LogError("GetPlanInfoSerialize()", ex);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns NONE if waiting for the firewall service fails, CLIENT_SERVICE_NOT_RUNNING if
		/// the restart check fails, and otherwise the session's run result. An exception leaves the
		/// last value set.
		/// </summary>
		public cEnums.eErrorCodes StartFirewall()
		{
			cEnums.eErrorCodes result = cEnums.eErrorCodes.NONE;
			try
			{
				bool flag = false;
				// The flag passed by reference is not read afterwards in this method.
				if (AppHost.WaitForService(AppHost.FirewallServiceName, 5000, ref flag))
				{
					if (!this.RestartFirewallServiceIfRequired())
					{
						result = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
						return result;
					}
					result = AppGlobals.Session.FirewallRunRequest();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|StartFireWall|", ex);
			}
			return result;
		}

		public void StopFirewall()
		{
			try
			{
				// The connection list is replaced with an empty one before the stop request is
				// sent.
				this.lstNetworkConnectionName = new BindingList<AppEntry>();
				AppGlobals.Session.FirewallStopRequest();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|StopFireWall|", ex);
			}
		}

		public void SendAppStatusResponse(ConnectionInfo response)
		{
			try
			{
				// Responses without an image path are dropped.
				if (response != null && !string.IsNullOrEmpty(response.ImagePath) && this.navigationRequested != null)
				{
					this.navigationRequested(response);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SendAppStatusResponse|", ex);
			}
		}

		/// <summary>
		/// This forwarder and the ones below call their delegate field only when it is non-null; an
		/// exception thrown by a subscriber is logged, not passed on.
		/// </summary>
		public void CloseTcpStatusResponse(ulong connectionId)
		{
			try
			{
				if (this.statusChanged != null)
				{
					this.statusChanged(connectionId);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CloseTCPStatusResponse|", ex);
			}
		}

		public void ReceiveTcpStatusResponse(ulong connectionId, int status)
		{
			try
			{
				if (this.secondHandlers != null)
				{
					this.secondHandlers(connectionId, status);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ReceiveTCPStatusResponse|", ex);
			}
		}

		public void SendTcpStatusResponses(ulong connectionId, int status)
		{
			try
			{
				if (this.firstHandlers != null)
				{
					this.firstHandlers(connectionId, status);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SendTCPStatusResponses|", ex);
			}
		}

		private void ClearEmptyFields()
		{
			try
			{
				// Uses BeginInvoke, while the other UI calls in this class use Invoke.
				DispatcherHelper.BeginInvoke(Application.Current.Dispatcher, new Action(this.UpdateNetworkConnections));
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ClearEmptyField|", ex);
			}
		}

		internal void LoadFireWallSetting(bool isAllowed)
		{
			try
			{
				// The flag is set before UpdateShields so the firewall shield refresh sees the new
				// value.
				this.AccessSettings.IsAllowFireWall = isAllowed;
				this.AccessSettings.UpdateShields(cEnumsAll.ShieldType.FIREWALL);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|LoadFireWallSetting|", ex);
			}
		}

		/// <summary>
		/// Registers the same window handle for each of the six device classes held by scanModel.
		/// </summary>
		public void RegisterUsbDevices(nint handle)
		{
			try
			{
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.FirstDeviceClass);
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.SecondDeviceClass);
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.ThirdDeviceClass);
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.FourthDeviceClass);
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.FifthDeviceClass);
				this.scanModel.RegisterDeviceNotification(handle, this.scanModel.SixthDeviceClass);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|RegisterUSB|", ex);
			}
		}

		/// <summary>
		/// Background worker body: while USB protection is on, it handles at most one new drive per
		/// run, because of the break after it is recorded.
		/// </summary>
		private void DetectUsbDrives(object sender, DoWorkEventArgs args)
		{
			try
			{
				if (RegionCatalog.Settings.UsbProtectionOn)
				{
					foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
					{
						// A context is created for each drive; it is used only in the dictionary
						// rebuild below.
						UsbDriveContext driveContext = new UsbDriveContext();
						driveContext.drive = driveInfo;
						// The drive must be allowed, not already recorded, removable or fixed, and
						// ready.
						if (this.firewallInstaller.IsDriveAllowed(driveInfo.Name) && !this.detectedDrives.ContainsKey(driveInfo.Name) && (driveInfo.DriveType == DriveType.Removable || driveInfo.DriveType == DriveType.Fixed) && driveInfo.IsReady)
						{
							if (!AppHost.IsSilentMode())
							{
								// In presentation or game mode the loop stops before the drive is
								// recorded, so a later run can pick it up again.
								if (AppHost.IsPresentationMode || AppHost.IsGameMode)
								{
									break;
								}
								UsbDeviceInfo usbDeviceInfo = new UsbDeviceInfo();
								usbDeviceInfo.SetDriveName(driveInfo.Name);
								usbDeviceInfo.SetDriveId(driveInfo.Name);
								LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.USBDetectedTask, cEnums.DiscountLevel.Unknown, usbDeviceInfo, null);
							}
							// In silent mode the drive is recorded without a notification.
							this.detectedDrives.Add(driveInfo.Name, true);
							// After adding the drive, the dictionary is rebuilt with GetPairKey
							// for keys and the drive context for values.
							this.detectedDrives = this.detectedDrives.ToDictionary((KeyValuePair<string, bool> t) => GetPairKey(t), (KeyValuePair<string, bool> hh) => driveContext.GetDriveValue(hh));
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgUSBDetected_DoWork|", ex);
			}
		}

		/// <summary>
		/// Passes USB scan progress on to thirdHandlers when it has subscribers.
		/// </summary>
		internal void ReceiveUsbScanProgress(wcfUSBProgress progress)
		{
			try
			{
				if (this.thirdHandlers != null)
				{
					this.thirdHandlers(progress);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ReceiveUSBScanProcess|", ex);
			}
		}

		/// <summary>
		/// True only when the command line contains "firstshow", "insdb" or "onlyins" and the
		/// product is not Registered with key type 1.
		/// </summary>
		private bool IsEligibleForUpgrade()
		{
			bool result = false;
			try
			{
				if (App.commandLineArgs.Contains("firstshow") || App.commandLineArgs.Contains("insdb") || App.commandLineArgs.Contains("onlyins"))
				{
					if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
					{
						return result;
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|isEligableforUpgrade|", ex);
			}
			return result;
		}

		/// <summary>
		/// Stores the custom database check result in args.Result; an exception leaves Result
		/// unset, and the completion handler below checks for that.
		/// </summary>
		private void DownloadFirewallDbWork(object sender, DoWorkEventArgs args)
		{
			CustomDbDownloader customDbDownloader = null;
			try
			{
				customDbDownloader = new CustomDbDownloader();
				cEnums.UpdateComponent updateComponent = customDbDownloader.CheckCustomDb();
				args.Result = updateComponent;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgDownloadFirewallDB_DoWork|", ex);
			}
		}

		/// <summary>
		/// A DatabaseUpdate result reloads the custom database and updates config. Other results
		/// are only logged, and a missing result skips both.
		/// </summary>
		private void OnFirewallDbDownloadCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			try
			{
				if (args.Result is cEnums.UpdateComponent)
				{
					if ((cEnums.UpdateComponent)args.Result == cEnums.UpdateComponent.DatabaseUpdate)
					{
						AppGlobals.Session.LoadCustomDatabase();
						AppGlobals.Config.UpdateDatabase();
					}
					else
					{
						RegionCatalog.Logger.LogInfo("Custome DB Status {0}:", new object[]
						{
							(cEnums.UpdateComponent)args.Result
						});
					}
				}
				// The update timer is always re-enabled and its run time reset under "cusdb",
				// whatever the result.
				this.customDatabaseUpdateTimer.Enabled = true;
				this.SetTimersRuntime(ref this.customDatabaseUpdateTimer, "cusdb");
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgDownloadFirewallDB_RunWorkerCompleted|", ex);
			}
		}

		/// <summary>
		/// Starts finishWorker only when finishWorker, updateSettingsWorker and cardDetailWorker
		/// are all idle; otherwise it logs the skip and a later tick tries again.
		/// </summary>
		private void OnCustomDatabaseUpdateTick(object sender, EventArgs args)
		{
			try
			{
				RegionCatalog.Logger.LogInfo("TimerCheckForCustomDatabaseUpdate_Tick FireWall DB", new object[0]);
				if (this.finishWorker.IsBusy)
				{
					RegionCatalog.Logger.LogInfo("TimerCheckForCustomDatabaseUpdate_Tick FireWall DB Skipped Firewall DB Is Busy", new object[0]);
				}
				else if (this.updateSettingsWorker.IsBusy)
				{
					RegionCatalog.Logger.LogInfo("TimerCheckForCustomDatabaseUpdate_Tick FireWall DB Skipped CheckForALLUpgrade Is Busy", new object[0]);
				}
				else if (this.cardDetailWorker.IsBusy)
				{
					RegionCatalog.Logger.LogInfo("TimerCheckForCustomDatabaseUpdate_Tick FireWall DB Skipped CheckForUpdate Is Busy", new object[0]);
				}
				else
				{
					this.finishWorker.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerCheckForDatabaseUpdate_Tick|", ex);
			}
		}

		/// <summary>
		/// Does nothing in silent mode. Otherwise it starts planWorker only when no activation is
		/// running and the worker is idle.
		/// </summary>
		private void OnActivationCheckTick(object sender, EventArgs args)
		{
			try
			{
				RegionCatalog.Logger.LogInfo("TimerCheckForActivation_Tick", new object[0]);
				if (AppHost.IsSilentMode())
				{
					return;
				}
				if (!AppHost.IsActivationRunning && !this.planWorker.IsBusy)
				{
					this.planWorker.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("TimerCheckForActivation_Tick()", ex);
			}
		}

		/// <summary>
		/// In silent mode nothing happens. Otherwise it disconnects the scanner callback, runs the
		/// load action on the UI thread, records whether the service is missing and shows the
		/// message, then kills the app and firewall service processes and shuts down on the UI
		/// thread.
		/// </summary>
		private void HandleAppServiceNotFound(string message, bool isServiceMissing)
		{
			try
			{
				if (!AppHost.IsSilentMode())
				{
					AppGlobals.ScannerCallback.Disconnect();
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(this.ExecuteLoadAction));
					AppHost.IsAppServiceMissing = isServiceMissing;
					DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), message, MessageButtons.OK, false, false);
					RegionCatalog.Helper.KillProcessesByName(RegionCatalog.ServiceName);
					RegionCatalog.Helper.KillProcessesByName(AppHost.FirewallServiceName);
					DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(ShutdownApplicationK));
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CloseAppServiceNoFound", ex);
			}
		}
	}
}
