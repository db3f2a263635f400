/// <summary>
/// The program-upgrade and offers manager (action center, upgrade window). Only what the built
/// callers use is here: CustomDbDownloader creates one; the action center reads its offers.
/// </summary>
public sealed class CustomDbStore
{
    /// <summary>The offer whose setup the action center downloaded last (read by PopupDownload).</summary>
    public static TotalSecurity.Views.ActDisplayModel SelectedOffer;

    /// <summary>
    /// The action center's offered products (ACTDetails), downloaded from the service under the
    /// registry value "serviceurl" (the list's own address is not in the sources) and kept in the
    /// data folder; null when none can be had.
    /// </summary>
    public TotalSecurityEngine.Upgrader.cActCenterDetails GetActionCenterDetails()
    {
        TotalSecurityEngine.Upgrader.cActCenterDetails details = null;
        string page;
        string path = RegionCatalog.GetDataFolder() + "\\ActCenter.xml";
        try
        {
            if (new FileDownloader().TryDownloadPage(RegionCatalog.GetServiceUrl() + "actcenter", out page) && !string.IsNullOrEmpty(page))
            {
                RegionCatalog.Logger.WriteToFile(page, path, false);
                RegionCatalog.Serializer.TryLoadObjectFromXml<TotalSecurityEngine.Upgrader.cActCenterDetails>(ref details, path);
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("CustomDbStore|GetActionCenterDetails|", ex);
        }
        return details;
    }
}
