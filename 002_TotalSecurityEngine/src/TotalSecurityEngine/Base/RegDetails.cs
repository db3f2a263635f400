/*
 * Carries a product's registration state and derives day counts from its dates. RegStatus drives
 * the derived values: GetIsRegistered and GetIsExpired read it directly. GetDaysRegistered and
 * GetDaysRemaining only recompute while it is Registered and a register date is set; otherwise
 * they return whatever was last stored or set. GetDaysInstalled measures from the install date to
 * the current clock, while GetDaysRemaining measures to ReferenceDate, so that date needs setting
 * before the call. The remaining members are plain stored values.
 */
namespace TotalSecurityEngine.Base
{
    using System;

    /// <summary>
    /// Runtime serialization writes the private fields, including cached counts such as
    /// _DaysInstalled, so a deserialized instance keeps any count computed before it was saved.
    /// </summary>
    [Serializable]
    public sealed class RegDetails
    {
        private System.DateTime _ReferenceDate;
        /// <summary>
        /// A new instance starts as Trial, so GetIsRegistered and GetIsExpired both return false
        /// until SetRegStatus changes it.
        /// </summary>
        private eRegStats _RegStatus = eRegStats.Trial;
        /// <summary>
        /// Stored by SetIsRegistered, but GetIsRegistered derives its answer from RegStatus alone,
        /// so change the status to change what it returns.
        /// </summary>
        private bool _IsRegistered;
        /// <summary>
        /// Stored by SetIsExpired, but GetIsExpired answers from RegStatus, true only for
        /// SubscriptionExpired or TrialExpired.
        /// </summary>
        private bool _IsExprired;
        private int _DaysInstalled = 0;
        private int _DaysRegistered = 0;
        private int _DaysRemaining = 0;
        private DateTime _RegisterDate;
        private DateTime _InstallDate;
        private int _LicenseDays;
        /// <summary>
        /// Kept only as stored; GetLicenseEndDate doesn't consult it.
        /// </summary>
        private DateTime? _ExpiryOverride;
        private string _RegistrationKey;
        private int _RegistrationVersion;
        private bool _IsOfflineMode;
        private string _CompanyName;
        private string _CustomerEmail;
        private string _ProductCode;
        private string _SerialNumber;
        private string _MachineId;
        private DateTime _LastUpdateDate;

        /// <summary>
        /// Has no setter here, so it is 0 in new instances and changes only through
        /// deserialization.
        /// </summary>
        private int _ShortcutOption;
        private int _KeyType;
        private DateTime? _RenewalDate;
        private bool _IsAutoRenew;

        public RegDetails()
        {
        }

        public DateTime GetReferenceDate()
        {
            DateTime local1 = this._ReferenceDate;
            return local1;
        }

        public void SetReferenceDate(DateTime value)
        {
            this._ReferenceDate = value;
        }

        public eRegStats GetRegStatus()
        {
            eRegStats local1 = this._RegStatus;
            return local1;
        }

        public void SetRegStatus(eRegStats value)
        {
            this._RegStatus = value;
        }

        public bool GetIsRegistered()
        {
            bool local1 = this.GetRegStatus() == eRegStats.Registered;
            return local1;
        }

        public void SetIsRegistered(bool value)
        {
            this._IsRegistered = value;
        }

        public bool GetIsExpired()
        {
            bool local1 = (this.GetRegStatus() == eRegStats.SubscriptionExpired) || (this.GetRegStatus() == eRegStats.TrialExpired);
            return local1;
        }

        public void SetIsExpired(bool value)
        {
            this._IsExprired = value;
        }

        public int GetDaysInstalled()
        {

            // Computes once and caches, and only while the cached value is 0 and an install date
            // is set. TimeSpan.Days truncates, so an install 3.7 days ago gives 3, and later calls
            // keep returning 3 even days afterwards. A result of 0 (under a day) is recomputed on
            // every call.
            if (!(_DaysInstalled != 0) && this.GetInstallDate() != DateTime.MinValue)
            {
                _DaysInstalled = DateTime.Now.Subtract(this.GetInstallDate()).Days;
            }

            return _DaysInstalled;
        }

        public void SetDaysInstalled(int value)
        {
            this._DaysInstalled = value;
        }

        public int GetDaysRegistered()
        {
            // Recomputed on every call while registered. Convert.ToInt32 rounds TotalDays to the
            // nearest whole number, ties to even: 3.6 days gives 4 and 2.5 gives 2, unlike the
            // truncation in GetDaysInstalled.
            if (this.GetRegStatus() == eRegStats.Registered && this.GetRegisterDate() != DateTime.MinValue)
            {
                _DaysRegistered = Convert.ToInt32(DateTime.Now.Subtract(this.GetRegisterDate()).TotalDays);
            }

            return _DaysRegistered;
        }

        public void SetDaysRegistered(int value)
        {
            this._DaysRegistered = value;
        }

        public int GetDaysRemaining()
        {
            if (this.GetRegStatus() == eRegStats.Registered && this.GetRegisterDate() != DateTime.MinValue)
            {
                // Measured to ReferenceDate, not the clock. With 365 licence days and a reference
                // 100.4 days after registration, Convert.ToInt32 gives 100 and the result is 265.
                // Past the licence end it goes negative.
                _DaysRemaining = GetLicenseDays() - Convert.ToInt32(GetReferenceDate().Subtract(GetRegisterDate()).TotalDays);
            }
            return _DaysRemaining;
        }

        public void SetDaysRemaining(int value)
        {
            this._DaysRemaining = value;
        }

        public DateTime GetRegisterDate()
        {
            DateTime local1 = this._RegisterDate;
            return local1;
        }

        public void SetRegisterDate(DateTime value)
        {
            this._RegisterDate = value;
        }

        public DateTime GetInstallDate()
        {
            DateTime local1 = this._InstallDate;
            return local1;
        }

        public void SetInstallDate(DateTime value)
        {
            this._InstallDate = value;
        }

        public int GetLicenseDays()
        {
            int local1 = this._LicenseDays;
            return local1;
        }

        public void SetLicenseDays(int value)
        {
            this._LicenseDays = value;
        }

        public DateTime GetLicenseEndDate()
        {
            // RegisterDate plus LicenseDays at the same time of day, so 30 licence days end
            // exactly 30 days after registration; neither RegStatus nor ExpiryOverride is
            // consulted.
            DateTime local1 = this.GetRegisterDate().AddDays(GetLicenseDays());
            return local1;
        }

        public DateTime? GetExpiryOverride()
        {
            DateTime? local1 = this._ExpiryOverride;
            return local1;
        }

        public void SetExpiryOverride(DateTime? value)
        {
            this._ExpiryOverride = value;
        }

        public string GetRegistrationKey()
        {
            string local1 = this._RegistrationKey;
            return local1;
        }

        public void SetRegistrationKey(string value)
        {
            this._RegistrationKey = value;
        }

        public int GetRegistrationVersion()
        {
            int local1 = this._RegistrationVersion;
            return local1;
        }

        public void SetRegistrationVersion(int value)
        {
            this._RegistrationVersion = value;
        }

        public bool GetIsOfflineMode()
        {
            bool local1 = this._IsOfflineMode;
            return local1;
        }

        public void SetIsOfflineMode(bool value)
        {
            this._IsOfflineMode = value;
        }

        public string GetCompanyName()
        {
            string local1 = this._CompanyName;
            return local1;
        }

        public void SetCompanyName(string value)
        {
            this._CompanyName = value;
        }

        public string GetCustomerEmail()
        {
            string local1 = this._CustomerEmail;
            return local1;
        }

        public void SetCustomerEmail(string value)
        {
            this._CustomerEmail = value;
        }

        public string GetProductCode()
        {
            string local1 = this._ProductCode;
            return local1;
        }

        public void SetProductCode(string value)
        {
            this._ProductCode = value;
        }

        public string GetSerialNumber()
        {
            string local1 = this._SerialNumber;
            return local1;
        }

        public void SetSerialNumber(string value)
        {
            this._SerialNumber = value;
        }

        public string GetMachineId()
        {
            string local1 = this._MachineId;
            return local1;
        }

        public void SetMachineId(string value)
        {
            this._MachineId = value;
        }

        public DateTime GetLastUpdateDate()
        {
            DateTime local1 = this._LastUpdateDate;
            return local1;
        }

        public void SetLastUpdateDate(DateTime value)
        {
            this._LastUpdateDate = value;
        }

        /// <summary>Where the licence puts the program's shortcut (1: the program folder).</summary>
        public int GetShortcutOption()
        {
            return this._ShortcutOption;
        }

        /// <summary>The key's type as the licence service gives it (KeyMode: 1 paid, 2 reactivated trial).</summary>
        public int GetKeyType()
        {
            return this._KeyType;
        }

        public void SetKeyType(int value)
        {
            this._KeyType = value;
        }

        /// <summary>Whether the subscription renews by itself.</summary>
        public bool GetIsAutoRenew()
        {
            return this._IsAutoRenew;
        }

        public void SetIsAutoRenew(bool value)
        {
            this._IsAutoRenew = value;
        }

        /// <summary>When the licence server last confirmed the key.</summary>
        public DateTime? GetRenewalDate()
        {
            return this._RenewalDate;
        }

        public void SetRenewalDate(DateTime? value)
        {
            this._RenewalDate = value;
        }
    }
}
