using System;
using System.Collections.Generic;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;

/// <summary>
/// Screen model for version, licence, subscription, signature database and system details. All text
/// comes from Localizer and is filled in by LoadLanguageStrings.
/// </summary>
public sealed class ActivateNowViewModel : ViewModelBase
{
    private string _TrialL_Version;
    private string _Current_Version_Desc;
    private string _Engine_Version;
    private string _DB_Version;
    private string _No_of_Signature;
    private string _More_About_System;
    private string _AccountStatus;

    public ActivateNowViewModel()
    {
        try
        {
            base.SetLastScanAcrossProducts((cLastScanSettings) null);
            this.LoadLanguageStrings();
        }
        catch (Exception exception)
        {
            AppHost.ErrorLogger.ErrorLog("ActivateNowModel|ActivateNowModel|", exception);
        }
    }

    public string AccountStatus
    {
        get
        {
            return this._AccountStatus;
        }
        set
        {
            this._AccountStatus = value;
            this.RaisePropertyChanged("AccountStatus");
        }
    }

    public string Current_Version_Desc
    {
        get
        {
            return this._Current_Version_Desc;
        }
        set
        {
            this._Current_Version_Desc = value;
            this.RaisePropertyChanged("Current_Version_Desc");
        }
    }

    public string DB_Version
    {
        get
        {
            return this._DB_Version;
        }
        set
        {
            this._DB_Version = value;
            this.RaisePropertyChanged("DB_Version");
        }
    }

    public string Engine_Version
    {
        get
        {
            return this._Engine_Version;
        }
        set
        {
            this._Engine_Version = value;
            this.RaisePropertyChanged("Engine_Version");
        }
    }

    public string More_About_System
    {
        get
        {
            return this._More_About_System;
        }
        set
        {
            this._More_About_System = value;
            this.RaisePropertyChanged("More_About_System");
        }
    }

    public string No_of_Signature
    {
        get
        {
            return this._No_of_Signature;
        }
        set
        {
            this._No_of_Signature = value;
            this.RaisePropertyChanged("No_of_Signature");
        }
    }

    public string TrialL_Version
    {
        get
        {
            return this._TrialL_Version;
        }
        set
        {
            this._TrialL_Version = value;
            this.RaisePropertyChanged("TrialL_Version");
        }
    }

    internal void LoadLanguageStrings()
    {
        // An exception at any step skips the rest, so properties set before it keep their new
        // values and the later ones are left unchanged.
        try
        {
            this.Current_Version_Desc = string.Format("{0} {1}", Localizer.GetStrings("IDS_PRODUCT_VERSION"), AppHost.GetVersionInfo());
            // The default text is the resource named by the registration status description. The
            // two branches below replace it for the expired and registered states.
            this.TrialL_Version = Localizer.GetStrings(EnumHelper.GetEnumDescRes((Enum) AppHost.Core.GetRegistration().GetCurrentStatus()));
            if (AppHost.Core.GetRegistration().GetCurrentStatus() == eRegStats.SubscriptionExpired)
            {
                // Payment type 2 uses the trial strings, and every other type uses the
                // subscription strings.
                if (AppHost.Core.GetRegistration().GetPaymentType() == 2)
                {
                    this.TrialL_Version = Localizer.GetStrings("IDS_TRIALEXPIRED");
                }
                else
                {
                    this.TrialL_Version = Localizer.GetStrings("IDS_SUBSCRIPTION_EXPIRED");
                }
            }
            else if (AppHost.Core.GetRegistration().GetCurrentStatus() == eRegStats.Registered)
            {
                if (AppHost.Core.GetRegistration().GetPaymentType() == 2)
                {
                    // When account details are present and subscribed, zero or fewer days left
                    // shows the subscription-expired text instead of a countdown.
                    if ((AppHost.Core.AccountDetails != null) && (!AppHost.Core.AccountDetails.IsNotSubscribed() && (AppHost.Core.GetRegistration().GetDaysToExpire() <= 0)))
                    {
                        this.TrialL_Version = Localizer.GetStrings("IDS_SUBSCRIPTION_EXP");
                    }
                    else if (AppHost.Core.GetRegistration().GetDaysToExpire() <= 1)
                    {
                        this.TrialL_Version = string.Format(Localizer.GetStrings("IDS_ACTIVATIONSTATUSSINGLE"), Localizer.GetStrings("IDS_TRIAL_VERSION"), AppHost.Core.GetRegistration().GetDaysToExpire());
                    }
                    else
                    {
                        this.TrialL_Version = string.Format(Localizer.GetStrings("IDS_ACTIVATIONSTATUS"), Localizer.GetStrings("IDS_TRIAL_VERSION"), AppHost.Core.GetRegistration().GetDaysToExpire());
                    }
                }
                else if (AppHost.Core.GetRegistration().GetDaysToExpire() <= 1)
                {
                    this.TrialL_Version = string.Format(Localizer.GetStrings("IDS_ACTIVATIONSTATUSSINGLE"), Localizer.GetStrings("IDS_REGISTERDVERSION"), AppHost.Core.GetRegistration().GetDaysToExpire());
                }
                else
                {
                    this.TrialL_Version = string.Format(Localizer.GetStrings("IDS_ACTIVATIONSTATUS"), Localizer.GetStrings("IDS_REGISTERDVERSION"), AppHost.Core.GetRegistration().GetDaysToExpire());
                }
            }
            // The text above is built before this refresh, and the account status below is built
            // after it.
            AppHost.Core.RefreshRegInfo();
            // This check comes first: account status 1 with payment type 2 always reads as not
            // subscribed, whatever the registration says.
            if ((AppHost.Core.AccountDetails != null) && ((AppHost.Core.AccountDetails.GetStatus() == 1) && (AppHost.Core.GetRegistration().GetPaymentType() == 2)))
            {
                this.AccountStatus = Localizer.GetStrings("IDS_NOTSUBSCRIBED");
            }
            else if ((!AppHost.IsAccRemoved && (AppHost.Core.GetRegistration().GetCurrentStatus() == eRegStats.Registered)) && (AppHost.Core.GetRegistration().GetPaymentType() == 1))
            {
                this.AccountStatus = Localizer.GetStrings("IDS_SUBSCRIBED");
            }
            else
            {
                // Missing account details count as not subscribed.
                this.AccountStatus = ((AppHost.Core.AccountDetails != null) && !AppHost.Core.AccountDetails.IsNotSubscribed()) ? Localizer.GetStrings("IDS_SUBSCRIBED") : Localizer.GetStrings("IDS_NOTSUBSCRIBED");
            }
            this.More_About_System = string.Format("{0}, {1}, {2}, {3}", new object[] { OS1, ComputerName, ProcessorName, BoardMaker });
            this.GetDatabaseDetails();
        }
        catch (Exception exception)
        {
            AppHost.ErrorLogger.ErrorLog("ActivateNowModel|LoadLanguageStrings|", exception);
        }
    }

    /// <summary>
    /// Reads the engine version, signature count and database version from the "SE", "NS" and "VV"
    /// entries.
    /// </summary>
    private void GetDatabaseDetails()
    {
        Dictionary<string, string> src = null;
        try
        {
            src = new Dictionary<string, string>();
            src = AppHost.ApComms.GetDbVersion();
            if (src != null)
            {
                if (src.Count > 0)
                {
                    // A missing key gives a null value, which leaves only the label and a trailing
                    // space.
                    this.Engine_Version = string.Format("{0} {1}", Localizer.GetStrings("IDS_ENGINEVERSION"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "SE").Value);
                    this.No_of_Signature = string.Format("{0} {1}", Localizer.GetStrings("IDS_NO_SIGNATURE"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "NS").Value);
                    this.DB_Version = string.Format("{0} {1}", Localizer.GetStrings("IDS_DATABASE_VERSION"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "VV").Value);
                }
                else
                {
                    // A null or empty result blanks the engine and database versions.
                    this.Engine_Version = string.Empty;
                    this.DB_Version = string.Empty;
                }
            }
            else
            {
                this.Engine_Version = string.Empty;
                this.DB_Version = string.Empty;
            }
        }
        catch (Exception exception)
        {
            AppHost.ErrorLogger.ErrorLog("ActivateNowModel|GetDatabaseDetails|", exception);
        }
    }
}
