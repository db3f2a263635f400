/*
 * Holds a free plan's details as plain fields behind Get and Set method pairs, with no checks,
 * conversions or links between them. Nothing is computed: DaysLeft, ExpiryDate, StartDate and
 * DaysValid are each stored exactly as set, so keeping them consistent is up to the caller. The
 * empty constructor leaves strings null, numbers 0, flags false and dates at DateTime.MinValue
 * until a setter or deserialization fills them.
 */
namespace TotalSecurityEngine.Base
{
    using System;

    /// <summary>
    /// Runtime serialization writes the private fields, so renaming or retyping one changes the
    /// serialized form and can stop data saved earlier from loading.
    /// </summary>
    [Serializable]
    public sealed class FreePlanDetails
    {
        private string _PlanName;
        private string _PlanCode;
        private int _DaysValid;
        private DateTime _StartDate;
        private string _LicenseKey;
        private string _ActivationCode;
        private DateTime _ExpiryDate;
        /// <summary>
        /// Stored as given and not derived from _ExpiryDate; SetDaysLeft is the only way it
        /// changes.
        /// </summary>
        private int _DaysLeft;
        private string _ContactEmail;
        private bool _IsActive;
        private bool _IsTrial;
        /// <summary>
        /// A short, so values must fit between -32,768 and 32,767.
        /// </summary>
        private short _StatusCode;
        private string _Notes;

        public FreePlanDetails()
        {
        }

        public string GetPlanName()
        {
            // Each getter copies its field into a local and returns it, with no lazy loading or
            // defaulting.
            string local1 = this._PlanName;
            return local1;
        }

        public void SetPlanName(string value)
        {
            this._PlanName = value;
        }

        public string GetPlanCode()
        {
            string local1 = this._PlanCode;
            return local1;
        }

        public void SetPlanCode(string value)
        {
            this._PlanCode = value;
        }

        public int GetDaysValid()
        {
            int local1 = this._DaysValid;
            return local1;
        }

        public void SetDaysValid(int value)
        {
            this._DaysValid = value;
        }

        public DateTime GetStartDate()
        {
            DateTime local1 = this._StartDate;
            return local1;
        }

        public void SetStartDate(DateTime value)
        {
            this._StartDate = value;
        }

        public string GetLicenseKey()
        {
            string local1 = this._LicenseKey;
            return local1;
        }

        public void SetLicenseKey(string value)
        {
            this._LicenseKey = value;
        }

        public string GetActivationCode()
        {
            string local1 = this._ActivationCode;
            return local1;
        }

        public void SetActivationCode(string value)
        {
            this._ActivationCode = value;
        }

        public DateTime GetExpiryDate()
        {
            DateTime local1 = this._ExpiryDate;
            return local1;
        }

        public void SetExpiryDate(DateTime value)
        {
            this._ExpiryDate = value;
        }

        public int GetDaysLeft()
        {
            int local1 = this._DaysLeft;
            return local1;
        }

        public void SetDaysLeft(int value)
        {
            this._DaysLeft = value;
        }

        public string GetContactEmail()
        {
            string local1 = this._ContactEmail;
            return local1;
        }

        public void SetContactEmail(string value)
        {
            this._ContactEmail = value;
        }

        public bool GetIsActive()
        {
            bool local1 = this._IsActive;
            return local1;
        }

        public void SetIsActive(bool value)
        {
            this._IsActive = value;
        }

        public bool GetIsTrial()
        {
            bool local1 = this._IsTrial;
            return local1;
        }

        public void SetIsTrial(bool value)
        {
            this._IsTrial = value;
        }

        public short GetStatusCode()
        {
            short local1 = this._StatusCode;
            return local1;
        }

        public void SetStatusCode(short value)
        {
            this._StatusCode = value;
        }

        public string GetNotes()
        {
            string local1 = this._Notes;
            return local1;
        }

        public void SetNotes(string value)
        {
            this._Notes = value;
        }
    }
}
