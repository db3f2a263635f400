/*
 * A serializable record of a free plan, with name, code, key, version, dates, day counts, contact,
 * flags, level and notes. Each field is exposed only through a paired Get/Set method that stores
 * or returns it unchanged, with no checks.
 */
using System;

namespace TotalSecurityEngine.Base
{
    /// <summary>
    /// [Serializable] covers the private fields. Because the values are reached through methods
    /// rather than properties, data binding and XmlSerializer see none of them.
    /// </summary>
    [Serializable]
    public sealed class FreePlanDetails
    {
        private string _PlanName;
        private string _PlanCode;
        /// <summary>
        /// Nothing ties DaysValid to StartDate and ExpiryDate. Each is stored separately, so
        /// callers must keep them consistent.
        /// </summary>
        private int _DaysValid;
        /// <summary>
        /// DateTime fields hold DateTime.MinValue until set.
        /// </summary>
        private DateTime _StartDate;
        private string _ProductKey;
        private string _ProductVersion;
        private DateTime _ExpiryDate;
        /// <summary>
        /// Stored as given, not derived from StartDate.
        /// </summary>
        private int _DaysUsed;
        private string _ContactEmail;
        private bool _IsActive;
        private bool _IsRenewable;
        /// <summary>
        /// Int16 holds -32768 to 32767, so an int value needs an explicit cast before SetLevelCode.
        /// </summary>
        private Int16 _LevelCode;
        private string _Notes;

        public FreePlanDetails()
        {
        }

        public string GetPlanName()
        {
            return _PlanName;
        }

        public void SetPlanName(string value)
        {
            _PlanName = value;
        }

        public string GetPlanCode()
        {
            return _PlanCode;
        }

        public void SetPlanCode(string value)
        {
            _PlanCode = value;
        }

        public int GetDaysValid()
        {
            return _DaysValid;
        }

        public void SetDaysValid(int value)
        {
            _DaysValid = value;
        }

        public DateTime GetStartDate()
        {
            return _StartDate;
        }

        public void SetStartDate(DateTime value)
        {
            _StartDate = value;
        }

        public string GetProductKey()
        {
            return _ProductKey;
        }

        public void SetProductKey(string value)
        {
            _ProductKey = value;
        }

        public string GetProductVersion()
        {
            return _ProductVersion;
        }

        public void SetProductVersion(string value)
        {
            _ProductVersion = value;
        }

        public DateTime GetExpiryDate()
        {
            return _ExpiryDate;
        }

        public void SetExpiryDate(DateTime value)
        {
            _ExpiryDate = value;
        }

        public int GetDaysUsed()
        {
            return _DaysUsed;
        }

        public void SetDaysUsed(int value)
        {
            _DaysUsed = value;
        }

        public string GetContactEmail()
        {
            return _ContactEmail;
        }

        public void SetContactEmail(string value)
        {
            _ContactEmail = value;
        }

        public bool GetIsActive()
        {
            return _IsActive;
        }

        public void SetIsActive(bool value)
        {
            _IsActive = value;
        }

        public bool GetIsRenewable()
        {
            return _IsRenewable;
        }

        public void SetIsRenewable(bool value)
        {
            _IsRenewable = value;
        }

        public Int16 GetLevelCode()
        {
            return _LevelCode;
        }

        public void SetLevelCode(Int16 value)
        {
            _LevelCode = value;
        }

        public string GetNotes()
        {
            return _Notes;
        }

        public void SetNotes(string value)
        {
            _Notes = value;
        }
    }
}
