/*
 * Drives a scan-type picker. The constructor loads registration state, the USB protection setting
 * and a default footer icon into bound properties. SelectScanType sets footer icon and text for
 * the chosen category. For quick, deep and custom scans it then hands off to StartScan; external
 * devices open the USB screen or a USB nag. StartScan records the category in the shared scan
 * settings, then routes to the activation nag, the custom scan view, the update screen or the
 * quick scan view. Each action logs its own exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
	public sealed class ScanTypeViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		private cEnums.eScanCategory scanType;

		private string footerIcon;

		private string footerTitle;

		private string footerTitleDesc;

		private string computerDetails;

		private bool isRegisteredVersion;

		private bool isAllowUsbProtection;

        public ScanTypeViewModel() : base()
		{
			try
			{
				// If this lookup throws, the following lines are skipped: IsAllowUSBProtection
				// stays false and FooterIcon stays null.
				this.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetIsRegistered();
				this.IsAllowUSBProtection = RegionCatalog.Settings.UsbProtectionOn;
				// The same icon value the QuickScan branch of SelectScanType sets, so the footer
				// starts out matching a quick scan.
				this.FooterIcon = "G";
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("ScanTypeViewModel|ScanTypeViewModel|", ex2);
			}
		}

		public cEnums.eScanCategory oScanType
		{
			get
			{
				return this.scanType;
			}
			set
			{
				this.scanType = value;
				this.OnPropertyChanged("oScanType");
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

		public string ComputerDetails
		{
			get
			{
				return this.computerDetails;
			}
			set
			{
				this.computerDetails = value;
				this.OnPropertyChanged("ComputerDetails");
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

		public bool IsAllowUSBProtection
		{
			get
			{
				return this.isAllowUsbProtection;
			}
			set
			{
				this.isAllowUsbProtection = value;
				this.OnPropertyChanged("IsAllowUSBProtection");
			}
		}

		public ICommand StartQuickScan
		{
			get
			{
				// A new command is built on every read; the command parameter arrives as e in the
				// bound method.
				return new DelegateCommand(new Action<object>(this.StartScan), new Predicate<object>(this.CanStartScan));
			}
		}

		public ICommand BackButtonCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.GoBack), new Predicate<object>(this.CanGoBack));
			}
		}

		public ICommand ButtonSelectedBorder
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.SelectScanType), new Predicate<object>(this.CanSelectScanType));
			}
		}

		public ICommand ShowNagCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.ShowNag), new Predicate<object>(this.CanShowNag));
			}
		}

		public ICommand ShowUSBNagCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.ShowUsbNag), new Predicate<object>(this.CanShowUsbNag));
			}
		}

		private void StartScan(object e)
		{
			try
			{
				// The parameter must be a boxed eScanCategory; a null or another type throws here,
				// is logged, and nothing else changes.
				this.oScanType = (cEnums.eScanCategory)e;
				// Written before the registration check, so the chosen category is kept in
				// settings even when the nag is shown instead of a scan.
				RegionCatalog.Settings.oScanSettings.ScanType = this.oScanType;
				// Reads registration status fresh on each call instead of using the
				// IsRegisteredVersion value cached by the constructor.
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
				{
					this.ShowNag(null);
				}
				else if (this.oScanType == cEnums.eScanCategory.CustomScan)
				{
					// Custom scans go to their own view without the database readiness check
					// below.
					this.ChangeView(UiEnums.ScanView.CustomScan, null);
				}
				else if (!AppHost.IsDatabaseReady())
				{
					// The boxed true is the third ChangeScreen argument; the external-device path
					// passes null in that slot.
					object k = true;
					((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(
						cEnumsAll.ScreenAction.Update,
						false,
						k,
						ProtectionEnums.PageFlags.None,
						ProtectionEnums.PageOptions.None,
						cEnumsAll.ScreenId.PlanScreen,
						cEnums.DiscountLevel.Unknown);
				}
				else
				{
					// Reached by every registered, non-custom category once the database is ready.
					// For example, DeepScan opens the QuickScan view, with DeepScan already stored
					// in settings.
					this.ChangeView(UiEnums.ScanView.QuickScan, null);
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("ScanTypeViewModel|StartScan|", ex2);
			}
		}

		private void SelectScanType(object e)
		{
			try
			{
				// Categories other than the four handled below leave the footer unchanged and
				// start nothing.
				this.oScanType = (cEnums.eScanCategory)e;
				if (this.oScanType == cEnums.eScanCategory.QuickScan)
				{
					this.oScanType = cEnums.eScanCategory.QuickScan;
					this.FooterIcon = "G";
					this.FooterTitle = StringResources.GetString("IDS_SCANTYPE_TITLE2");
					this.FooterTitleDesc = StringResources.GetString("IDS_SCANTYPE_SMART_DESC");
					// StartScan casts e again and re-sets oScanType, raising a second change
					// notification for the same value.
					this.StartScan(e);
				}
				else if (this.oScanType == cEnums.eScanCategory.DeepScan)
				{
					this.oScanType = cEnums.eScanCategory.DeepScan;
					this.FooterIcon = "F";
					this.FooterTitle = StringResources.GetString("IDS_SCANTYPE_TITLE3");
					this.FooterTitleDesc = StringResources.GetString("IDS_SCANTYPE_DEEP_DESC");
					this.StartScan(e);
				}
				else if (this.oScanType == cEnums.eScanCategory.CustomScan)
				{
					this.oScanType = cEnums.eScanCategory.CustomScan;
					this.FooterIcon = "H";
					this.FooterTitle = StringResources.GetString("IDS_SCANTYPE_TITLE4");
					this.FooterTitleDesc = StringResources.GetString("IDS_SCANTYPE_CUSTOM_DESC");
					this.StartScan(e);
				}
				else if (this.oScanType == cEnums.eScanCategory.External_DeviceScan)
				{
					this.oScanType = cEnums.eScanCategory.External_DeviceScan;
					this.FooterIcon = "á";
					this.FooterTitle = StringResources.GetString("IDS_SCANTYPE_TITLE6");
					this.FooterTitleDesc = StringResources.GetString("IDS_SCANTYPE_EXTERNAL_DESC");
					// StartScan is not called on this path, so the shared scan settings keep their
					// previous ScanType for external-device scans.
					if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
					{
						((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(
							cEnumsAll.ScreenAction.USBDetail,
							false,
							null,
							ProtectionEnums.PageFlags.None,
							ProtectionEnums.PageOptions.None,
							cEnumsAll.ScreenId.PlanScreen,
							cEnums.DiscountLevel.Unknown);
					}
					else
					{
						this.ShowUsbNag(null);
					}
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("ScanTypeViewModel|StartScan|", ex2);
			}
		}

		private void GoBack(object e)
		{
			try
			{
				// Navigates back using a StartupWindow value rather than a ScanView value.
				this.ChangeView(UiEnums.StartupWindow.MainWindow, null);
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("ScanTypeViewModel|BackButton", ex2);
			}
		}

		/// <summary>
		/// Goes through the main window's DataContext; if it is not a MainWindowViewModel, the cast
		/// throws and the error is logged.
		/// </summary>
		private void ShowNag(object e)
		{
			try
			{
				((MainWindowViewModel)App.mainWindow.DataContext).OpenActivationNag(null);
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("OverviewViewModel|ShowNag|", ex2);
			}
		}

		/// <summary>
		/// Same route as ShowNag but uses ShowActivationNag with the USB protection shield type.
		/// </summary>
		private void ShowUsbNag(object e)
		{
			try
			{
				((MainWindowViewModel)App.mainWindow.DataContext).ShowActivationNag(null, cEnumsAll.ShieldType.USBPROTECTION);
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("OverviewViewModel|ShowNag|", ex2);
			}
		}

		private bool CanStartScan(object e)
		{
			// Every predicate here returns the base CanExecute, so all five commands are enabled
			// or disabled together.
			return this.CanExecute;
		}

		private bool CanGoBack(object e)
		{
			return this.CanExecute;
		}

		private bool CanSelectScanType(object e)
		{
			return this.CanExecute;
		}

		private bool CanShowNag(object e)
		{
			return this.CanExecute;
		}

		private bool CanShowUsbNag(object e)
		{
			return this.CanExecute;
		}
	}
}
