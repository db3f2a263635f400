/*
 * Builds the localized text for an activation view and publishes it through properties whose
 * setters raise change notifications. The constructor calls LoadLanguageStrings, which fills the
 * version line, the registration status, the subscription status and a system summary. It then
 * calls GetDatabaseDetails for the engine, signature and database lines. Every value is read from
 * RegionCatalog, AppHost and StringResources at that moment, and nothing refreshes unless
 * LoadLanguageStrings runs again. Each step sits in a try block that only logs, so a failure
 * leaves the remaining properties at their previous values, which are null on first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;

public sealed class ActivateNowViewModel : TotalSecurityEngine.Data.PropertyChanges
{
    private string _TrialL_Version;
    private string _Current_Version_Desc;
    private string _Engine_Version;
    private string _DB_Version;
    private string _No_of_Signature;
    private string _More_About_System;
    private string _AccountStatus;

    /// <summary>
    /// Any exception is logged under the constructor's tag and the object is still created, keeping
    /// whatever properties were set before the failure.
    /// </summary>
    public ActivateNowViewModel()
    {
        try
        {
            this.LoadLanguageStrings();
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("ActivateNowModel|ActivateNowModel|", exception);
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
            // The string passed to OnPropertyChanged must match the property name exactly, and all
            // seven setters follow this pattern; a renamed property with a stale string would stop
            // its bindings from updating.
            this.OnPropertyChanged("AccountStatus");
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
            this.OnPropertyChanged("Current_Version_Desc");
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
            this.OnPropertyChanged("DB_Version");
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
            this.OnPropertyChanged("Engine_Version");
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
            this.OnPropertyChanged("More_About_System");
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
            this.OnPropertyChanged("No_of_Signature");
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
            this.OnPropertyChanged("TrialL_Version");
        }
    }

    /// <summary>
    /// Can be called again to rebuild every string. Each GetDetails call fetches registration
    /// details afresh rather than working from one cached snapshot.
    /// </summary>
    internal void LoadLanguageStrings()
    {
        try
        {
            this.Current_Version_Desc = string.Format("{0} {1}", StringResources.GetString("IDS_PRODUCT_VERSION"), RegionCatalog.GetProductVersion());
            // Default status text: the TitleKeyAttribute text of the current registration status
            // is itself used as a resource key. The branches below override it only for
            // SubscriptionExpired and Registered, so every other status keeps this text.
            this.TrialL_Version = StringResources.GetString(EnumHelper.GetText<TitleKeyAttribute>(RegionCatalog.Registration.GetDetails().GetRegStatus()));
            if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
            {
                // Key type 2 gets the trial-expired text; every other key type gets the
                // subscription-expired text.
                if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                {
                    this.TrialL_Version = StringResources.GetString("IDS_TRIALEXPIRED");
                }
                else
                {
                    this.TrialL_Version = StringResources.GetString("IDS_SUBSCRIPTION_EXPIRED");
                }
            }
            else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
            {
                if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                {
                    // With key type 2, an existing account that does not report not-subscribed and
                    // has zero or fewer days left shows the subscription-expired text. A null
                    // AccountDetails skips this check and falls through to the day-count texts.
                    if ((RegionCatalog.Registration.AccountDetails != null) && (!RegionCatalog.Registration.AccountDetails.IsNotSubscribed() && (RegionCatalog.Registration.GetDetails().GetDaysRemaining() <= 0)))
                    {
                        this.TrialL_Version = StringResources.GetString("IDS_SUBSCRIPTION_EXP");
                    }
                    else if (RegionCatalog.Registration.GetDetails().GetDaysRemaining() <= 1)
                    {
                        // Both day-count formats take the version label as {0} and the days as
                        // {1}. The singular resource covers 1 day or fewer, so 0 or a negative
                        // count also lands here when the check above did not match.
                        this.TrialL_Version = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUSSINGLE"), StringResources.GetString("IDS_TRIAL_VERSION"), RegionCatalog.Registration.GetDetails().GetDaysRemaining());
                    }
                    else
                    {
                        this.TrialL_Version = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUS"), StringResources.GetString("IDS_TRIAL_VERSION"), RegionCatalog.Registration.GetDetails().GetDaysRemaining());
                    }
                }
                else if (RegionCatalog.Registration.GetDetails().GetDaysRemaining() <= 1)
                {
                    this.TrialL_Version = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUSSINGLE"), StringResources.GetString("IDS_REGISTERDVERSION"), RegionCatalog.Registration.GetDetails().GetDaysRemaining());
                }
                else
                {
                    // Example: key type 1 with 30 days remaining formats IDS_ACTIVATIONSTATUS with
                    // the registered-version label and 30.
                    this.TrialL_Version = string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUS"), StringResources.GetString("IDS_REGISTERDVERSION"), RegionCatalog.Registration.GetDetails().GetDaysRemaining());
                }
            }
            // Reload runs after the status text is built, so TrialL_Version reflects registration
            // data from before the reload, while AccountStatus below uses the reloaded data.
            RegionCatalog.Registration.Reload();
            // Existing account details with status 1 and key type 2 mean not subscribed. Otherwise
            // a registered key of type 1 counts as subscribed unless AppHost reports the account
            // removed.
            if ((RegionCatalog.Registration.AccountDetails != null) && ((RegionCatalog.Registration.AccountDetails.GetStatus() == 1) && (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)))
            {
                this.AccountStatus = StringResources.GetString("IDS_NOTSUBSCRIBED");
            }
            else if ((!AppHost.IsAccountRemoved && (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)) && (RegionCatalog.Registration.GetDetails().GetKeyType() == 1))
            {
                this.AccountStatus = StringResources.GetString("IDS_SUBSCRIBED");
            }
            else
            {
                // Fallback: the status is subscribed only when account details exist and do not
                // report not-subscribed, so a null AccountDetails yields the not-subscribed text.
                this.AccountStatus = ((RegionCatalog.Registration.AccountDetails != null) && !RegionCatalog.Registration.AccountDetails.IsNotSubscribed()) ? StringResources.GetString("IDS_SUBSCRIBED") : StringResources.GetString("IDS_NOTSUBSCRIBED");
            }
            // Joins the OS, computer name, processor and board maker with commas; a null part
            // formats as empty text between the commas.
            this.More_About_System = string.Format("{0}, {1}, {2}, {3}", new object[] { AppHost.HardwareDetails.OS, AppHost.HardwareDetails.ComputerName, AppHost.HardwareDetails.ProcessorName, AppHost.HardwareDetails.BoardMaker });
            this.GetDatabaseDetails();
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("ActivateNowModel|LoadLanguageStrings|", exception);
        }
    }

    /// <summary>
    /// Fills the engine, signature and database version lines from the key/value pairs returned by
    /// GetDbVersion, looked up by the keys SE, NS and VV.
    /// </summary>
    private void GetDatabaseDetails()
    {
        Dictionary<string, string> src = null;
        try
        {
            src = new Dictionary<string, string>();
            src = RegionCatalog.Settings.GetDbVersion();
            if (src != null)
            {
                if (src.Count > 0)
                {
                    // FirstOrDefault on a missing key returns a default pair whose Value is null,
                    // which string.Format writes as empty, so the line becomes the label followed
                    // by a space.
                    this.Engine_Version = string.Format("{0} {1}", StringResources.GetString("IDS_ENGINEVERSION"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "SE").Value);
                    this.No_of_Signature = string.Format("{0} {1}", StringResources.GetString("IDS_NO_SIGNATURE"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "NS").Value);
                    this.DB_Version = string.Format("{0} {1}", StringResources.GetString("IDS_DATABASE_VERSION"), src.FirstOrDefault<KeyValuePair<string, string>>(p => p.Key == "VV").Value);
                }
                else
                {
                    // Null or empty results clear the engine and database lines but leave
                    // No_of_Signature with its previous value.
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
            RegionCatalog.Logger.LogError("ActivateNowModel|GetDatabaseDetails|", exception);
        }
    }
}
