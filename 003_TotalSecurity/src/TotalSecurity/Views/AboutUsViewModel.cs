/*
 * Backs an about page: the constructor creates an ActivateNowViewModel and copies the paid-user
 * flag from AppHost into isPaid. Four commands open the EULA, privacy policy, cancel policy and
 * uninstall instructions through LegalDocuments. Each command's can-execute check returns the
 * inherited CanExecute. Each open action catches and logs its own exceptions, so a failed open
 * never reaches the binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
	public sealed class AboutUsViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		private bool paid;

		private bool visibleAvi;

		private ActivateNowViewModel aboutUsModel;

        public AboutUsViewModel() : base()
		{
			try
			{
				// The model is created before the paid check, so if this constructor throws,
				// isPaid keeps its default false and the error is only logged.
				this.oAboutUsModel = new ActivateNowViewModel();
				// Assigned through the property rather than the field so bound views get a change
				// notification for isPaid.
				if (!AppHost.IsPaidUser)
				{
					this.isPaid = false;
				}
				else
				{
					this.isPaid = true;
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("AboutUsViewModel|AboutUsViewModel|", ex2);
			}
		}

		public ActivateNowViewModel oAboutUsModel
		{
			get
			{
				return this.aboutUsModel;
			}
			set
			{
				this.aboutUsModel = value;
			}
		}

		public bool isPaid
		{
			get
			{
				return this.paid;
			}
			set
			{
				this.paid = value;
				this.OnPropertyChanged("isPaid");
			}
		}

		public bool IsvisibleAVI
		{
			get
			{
				return this.visibleAvi;
			}
			set
			{
				this.visibleAvi = value;
				this.OnPropertyChanged("IsvisibleAVI");
			}
		}

		public ICommand OpneEULACommand
		{
			get
			{
				// Every read of this getter builds a new DelegateCommand, so two reads return
				// different command objects wired to the same methods.
				return new DelegateCommand(new Action<object>(this.OpenEula), new Predicate<object>(this.CanOpenEula));
			}
		}

		public ICommand OpnePrivacyPolicyCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.OpenPrivacyPolicy), new Predicate<object>(this.CanOpenPrivacyPolicy));
			}
		}

		public ICommand OpneCancelPolicyCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.OpenCancelPolicy), new Predicate<object>(this.CanOpenCancelPolicy));
			}
		}

		public ICommand OpneUninstallInstructionCommand
		{
			get
			{
				return new DelegateCommand(new Action<object>(this.OpenUninstallInstruction), new Predicate<object>(this.CanOpenUninstallInstruction));
			}
		}

		private void OpenEula(object e)
		{
			try
			{
				LegalDocuments.OpenEula();
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("cBaseWindowModel|EULAClicked|", ex2);
			}
		}

		private void OpenPrivacyPolicy(object e)
		{
			try
			{
				LegalDocuments.OpenPrivacyPolicy();
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("cBaseWindowModel|PrivacyPolicyClicked|", ex2);
			}
		}

		private void OpenUninstallInstruction(object e)
		{
			try
			{
				LegalDocuments.OpenUninstallInstructions();
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("cBaseWindowModel|UninstallInstructionClicked|", ex2);
			}
		}

		private void OpenCancelPolicy(object e)
		{
			try
			{
				// Passes an empty first argument plus Unknown discount level and result kind,
				// because this view model has no discount or result context to supply.
				LegalDocuments.OpenCancelPolicy("", cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("cBaseWindowModel|CancelPolicyClicked|", ex2);
			}
		}

		private bool CanOpenEula(object e)
		{
			// All four predicates defer to the base CanExecute, so enabling or disabling every
			// command on this page is controlled in one place.
			return this.CanExecute;
		}

		private bool CanOpenPrivacyPolicy(object e)
		{
			return this.CanExecute;
		}

		private bool CanOpenCancelPolicy(object e)
		{
			return this.CanExecute;
		}

		private bool CanOpenUninstallInstruction(object e)
		{
			return this.CanExecute;
		}
	}
}
