/*
 * A serializable registration record whose status (default Trial) drives IsRegistered and
 * IsExpired. Day counts are worked out from stored dates on demand. GetDaysInstalled computes from
 * FirstRunDate and keeps the result. GetDaysRegistered and GetDaysRemaining recompute on each call
 * while the status is Registered and a register date is set. Otherwise they return whatever was
 * last stored through their setters. Callers should set dates, license days and status before
 * reading the derived counts.
 */
using System;

namespace TotalSecurityEngine.Base
{
    [Serializable]
    public sealed class RegDetails
    {
        private bool _IsRegistered;
        private bool _IsExprired;
        private int _DaysInstalled;
        private int _DaysRegistered;
        private int _DaysRemaining;
        private DateTime _InstallDate;
        private DateTime _RegisterDate;
        private DateTime _FirstRunDate;
        private int _LicenseDays;
        /// <summary>
        /// Nullable, unlike the other dates, so it can be left unset instead of holding MinValue.
        /// </summary>
        private DateTime? _RenewalDate;
        private int _ActivationCount;
        private bool _IsAutoRenew;
        private string _ProductCode;
        private string _ContactName;
        private string _CompanyName;
        private string _OrderReference;
        private DateTime _LastVerifiedDate;
        /// <summary>
        /// A new record reads as Trial until SetRegStatus is called.
        /// </summary>
        private eRegStats _RegStatus = eRegStats.Trial;

        public RegDetails()
        {
        }

        public DateTime GetInstallDate()
        {
            return _InstallDate;
        }

        public void SetInstallDate(DateTime value)
        {
            _InstallDate = value;
        }

        public eRegStats GetRegStatus()
        {
            return _RegStatus;
        }

        public void SetRegStatus(eRegStats value)
        {
            _RegStatus = value;
        }

        public bool IsRegistered
        {
            get
            {
                // The getter reads only the status, so assigning true through the setter does not
                // make this return true unless the status is Registered.
                return (GetRegStatus() == eRegStats.Registered);
            }
            set
            {
                _IsRegistered = value;
            }
        }

        public bool IsExpired()
        {
            // True for either expired status. The flag stored by SetExpiredFlag is not read here.
            return (GetRegStatus() == eRegStats.SubscriptionExpired || GetRegStatus() == eRegStats.TrialExpired);
        }

        public void SetExpiredFlag(bool value)
        {
            _IsExprired = value;
        }

        public int GetDaysInstalled()
        {
            // Computed only while the stored value is 0 and a first-run date is set, then kept.
            // Later calls return the same number even as days pass. .Days truncates, so 2 days 23
            // hours gives 2.
            if (_DaysInstalled == 0 && GetFirstRunDate() != DateTime.MinValue)
                _DaysInstalled = System.DateTime.Now.Subtract(GetFirstRunDate()).Days;
            return _DaysInstalled;
        }

        public void SetDaysInstalled(int value)
        {
            _DaysInstalled = value;
        }

        public int GetDaysRegistered()
        {
            if (GetRegStatus() == eRegStats.Registered && GetRegisterDate() != DateTime.MinValue)
                _DaysRegistered = Convert.ToInt32(System.DateTime.Now.Subtract(GetRegisterDate()).TotalDays);
            return _DaysRegistered;
        }

        public void SetDaysRegistered(int value)
        {
            _DaysRegistered = value;
        }

        public int GetDaysRemaining()
        {
            if (GetRegStatus() == eRegStats.Registered && GetRegisterDate() != DateTime.MinValue)
                _DaysRemaining = (GetLicenseDays() - (Convert.ToInt32(GetInstallDate().Subtract(GetRegisterDate()).TotalDays)));
            return _DaysRemaining;
        }

        public void SetDaysRemaining(int value)
        {
            _DaysRemaining = value;
        }

        public DateTime GetRegisterDate()
        {
            return _RegisterDate;
        }

        public void SetRegisterDate(DateTime value)
        {
            _RegisterDate = value;
        }

        public DateTime GetFirstRunDate()
        {
            return _FirstRunDate;
        }

        public void SetFirstRunDate(DateTime value)
        {
            _FirstRunDate = value;
        }

        public int GetLicenseDays()
        {
            return _LicenseDays;
        }

        public void SetLicenseDays(int value)
        {
            _LicenseDays = value;
        }

        public DateTime ComputeExpiryDate()
        {
            // With no register date set this starts from DateTime.MinValue. AddDays throws if the
            // result falls outside the DateTime range.
            return GetRegisterDate().AddDays(GetLicenseDays());
        }

        public DateTime? GetRenewalDate()
        {
            return _RenewalDate;
        }

        public void SetRenewalDate(DateTime? value)
        {
            _RenewalDate = value;
        }

        public string ActivationKey
        {
            get;
            set;
        }

        public int GetActivationCount()
        {
            return _ActivationCount;
        }

        public void SetActivationCount(int value)
        {
            _ActivationCount = value;
        }

        public bool GetIsAutoRenew()
        {
            return _IsAutoRenew;
        }

        public void SetIsAutoRenew(bool value)
        {
            _IsAutoRenew = value;
        }

        public string UserEmail
        {
            get;
            set;
        }

        public string GetProductCode()
        {
            return _ProductCode;
        }

        public void SetProductCode(string value)
        {
            _ProductCode = value;
        }

        public string GetContactName()
        {
            return _ContactName;
        }

        public void SetContactName(string value)
        {
            _ContactName = value;
        }

        public string GetCompanyName()
        {
            return _CompanyName;
        }

        public void SetCompanyName(string value)
        {
            _CompanyName = value;
        }

        public string GetOrderReference()
        {
            return _OrderReference;
        }

        public void SetOrderReference(string value)
        {
            _OrderReference = value;
        }

        public DateTime GetLastVerifiedDate()
        {
            return _LastVerifiedDate;
        }

        public void SetLastVerifiedDate(DateTime value)
        {
            _LastVerifiedDate = value;
        }
    }
}
