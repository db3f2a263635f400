/*
 * Enums for a browser extension's status, the action that status calls for, and the browser kind.
 * Status and browser members carry DescriptionKey and TitleKey resource keys.
 */
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.WebBase
{
    public enum eExtensionStatus
    {
        [DescriptionKey("IDS_NONE")]
        [TitleKey("IDS_NONE")]
        None = 1,

        /// <summary>
        /// NotInstalled and InstalledDisable share the title key IDS_EXTTITLE_STATUS2 and differ
        /// only in their description keys.
        /// </summary>
        [DescriptionKey("IDS_EXTDESC_NOTINS")]
        [TitleKey("IDS_EXTTITLE_STATUS2")]
        NotInstalled = 2,

        [DescriptionKey("IDS_EXTDESC_INSEN")]
        [TitleKey("IDS_EXTTITLE_STATUS1")]
        InstalledEnable = 3,    

        [DescriptionKey("IDS_ENABLE_NOW")]
        [TitleKey("IDS_EXTTITLE_STATUS2")]
        InstalledDisable = 4,

        [DescriptionKey("IDS_ACTION_REQUIRED")]
        [TitleKey("IDS_EXTTITLE_STATUS1")]
        InstalledNotConfigured = 5,

        [DescriptionKey("IDS_EXTDESC_NOBROWSER")]
        [TitleKey("IDS_EBROWSER_DESC_NOTINS")]
        BrowserNotInstalled = 6,

        /// <summary>
        /// InstalledEnableGPO has the same keys as InstalledEnable, so both show the same text and
        /// are told apart only by their values, 3 and 7.
        /// </summary>
        [DescriptionKey("IDS_EXTDESC_INSEN")]
        [TitleKey("IDS_EXTTITLE_STATUS1")]
        InstalledEnableGPO = 7, 

        [DescriptionKey("IDS_EXTDESC_NOT_COMPITABLE")]
        [TitleKey("IDS_EXTTITLE_STATUS4")]
        BrowserNotCompatible = 8,

        [DescriptionKey("IDS_EXTDESC_NO_FRAMEWORK")]
        [TitleKey("IDS_EXTDESC_NO_FRAMEWORK")]
        FrameworkNotFound = 9,

        [DescriptionKey("IDS_EXTDESC_NOT_SCANNED")]
        [TitleKey("IDS_EXTTITLE_STATUS6")]
        BrowserNotScanned = 10,
       
    }
      

    /// <summary>
    /// These values are implicit: None 0, EnableNow 1, InstallNow 2.
    /// </summary>
    public enum eExtensionStatActionRequired
    {
        None,
        EnableNow,
        InstallNow
    }

    public enum eBrowserType
    {
        /// <summary>
        /// Unknown has no attributes, so a key lookup on it finds nothing.
        /// </summary>
        Unknown,
        [DescriptionKey("IDS_INTERNET_EXPLORER")]
        [TitleKey("InternetExplorerIco")]
        InternetExplorer,
        /// <summary>
        /// For browsers, TitleKey holds an icon name such as FirefoxIco rather than an IDS_ string
        /// key.
        /// </summary>
        [TitleKey("FirefoxIco")]
        [DescriptionKey("IDS_MOZILLA_FIREFOX")]
        Firefox,
        [DescriptionKey("IDS_GOOGLE_CHROME")]
        [TitleKey("GoogleChromeIco")]
        GoogleChrome,
    }
}
