/*
 * Lists the states a browser extension can be in. They are numbered 1 to 10, so the default value
 * 0 matches no named member. Each member carries a StringTag and a Label resource key. The keys
 * are not unique: InstalledEnable and InstalledEnableGPO carry the same pair, and NotInstalled
 * shares its StringTag with InstalledDisable, so those keys alone cannot tell such states apart.
 */
using TotalSecurityEngine.Utility;
using System.Windows;

namespace TotalSecurityEngine.WebBase
{
    public enum eExtensionStatus
    {
        [StringTag("IDS_NONE")]
        [Label("IDS_NONE")]
        None= 1,
        [Label("IDS_EXTDESC_NOTINS")]
        [StringTag("IDS_EXTTITLE_STATUS2")]
        NotInstalled= 2,
        [Label("IDS_EXTDESC_INSEN")]
        [StringTag("IDS_EXTTITLE_STATUS1")]
        InstalledEnable= 3,
        [StringTag("IDS_EXTTITLE_STATUS2")]
        [Label("IDS_ENABLE_NOW")]
        InstalledDisable= 4,
        [Label("IDS_ACTION_REQUIRED")]
        [StringTag("IDS_EXTTITLE_STATUS1")]
        InstalledNotConfigured= 5,
        [StringTag("IDS_EBROWSER_DESC_NOTINS")]
        [Label("IDS_EXTDESC_NOBROWSER")]
        BrowserNotInstalled= 6,
        [Label("IDS_EXTDESC_INSEN")]
        [StringTag("IDS_EXTTITLE_STATUS1")]
        InstalledEnableGPO= 7,
        [StringTag("IDS_EXTTITLE_STATUS4")]
        [Label("IDS_EXTDESC_NOT_COMPITABLE")]
        BrowserNotCompatible= 8,
        [StringTag("IDS_EXTDESC_NO_FRAMEWORK")]
        [Label("IDS_EXTDESC_NO_FRAMEWORK")]
        FrameworkNotFound= 9,
        [StringTag("IDS_EXTTITLE_STATUS6")]
        [Label("IDS_EXTDESC_NOT_SCANNED")]
        BrowserNotScanned= 10
    }
}
