namespace TotalSecurityEngine.Base
{
    using System;

    /// <summary>
    /// The account's subscription state the activation page reads through
    /// Registration.AccountDetails. Nothing in the code fills it, so that stays null and the page
    /// shows the state the registration details give.
    /// </summary>
    [Serializable]
    public sealed class AccountDetails
    {
        private int _Status;
        private bool _IsSubscribed;

        public int GetStatus()
        {
            return this._Status;
        }

        public bool IsNotSubscribed()
        {
            return !this._IsSubscribed;
        }
    }
}
