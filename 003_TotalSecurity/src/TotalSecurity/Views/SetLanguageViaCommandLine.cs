namespace TotalSecurity.Views
{
    /// <summary>
    /// The "settelno" and "getdetails" command-line runs. What these steps did is not in the
    /// sources: they only log; the support phone number itself is saved by the update check
    /// that follows them (CheckPhoneAndAppUpdate).
    /// </summary>
    public sealed class SetLanguageViaCommandLine
    {
        public void SetTelephoneNumber()
        {
            RegionCatalog.Logger.LogInfo("SetLanguageViaCommandLine|SetTelephoneNumber|");
        }

        public void GetDetails()
        {
            RegionCatalog.Logger.LogInfo("SetLanguageViaCommandLine|GetDetails|");
        }
    }
}
