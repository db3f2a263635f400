using System.IO;

namespace TotalSecurityEngine.Upgrader
{
    #region eDownloadStatus
    public enum eDownloadStatus : int
    {
        NotStarted = 0,
        Success = 1,
        Failed = 2,
        PartialDownload = 3,
        DownloadAborted = 4,
    };
    #endregion eDownloadStatus

    /// <summary>
    /// Each member after the first is the previous value plus one, so RightToLeft is 1 and
    /// ConterScreen is 2.
    /// </summary>
    public enum eNotifyDisplayStyle : int
    {
        BottomToTop = 0,
        RightToLeft,
        ConterScreen,
    }

    /// <summary>
    /// Numbering starts at 1, so 0 is not a member; DirectDownload is 2 and OpenInBrowser is 3.
    /// </summary>
    public enum eNotifyDisplayType : int
    {
        ShowNag = 1,
        DirectDownload,
        OpenInBrowser,
    }

    /// <summary>
    /// ShowInTrialOnly is 2 and ShowAlways is 3, and 0 is not a member.
    /// </summary>
    public enum eNotifyType : int
    {

        ShowInRegisterOnly = 1,
        ShowInTrialOnly,
        ShowAlways,
    }

    public enum eType : int
    {
        File = 0,
        Folder,
        DigitalSignature,
   };

    #region eUpgradeType
    /// <summary>
    /// ApplicationUpdate : if an update of application is available
    /// DataBaseUpdate : if an update of database is available
    /// AppMandatoryUpdate : if application update is manadatory
    /// AppOfferUpdate : if an offer version of  application is available
    /// OfferNotification : the notification regarding new product
    /// Phone : the support phone number
    /// OpenInUrl : a page to be opened in an url
    /// </summary>    
	public	enum	eUpgradeType:int
	{
		/// <summary>
		/// None is 0, so it is also default(eUpgradeType).
		/// </summary>
		None				= 0, // Not a valid status
		ApplicationUpdate	= 1, // Application update
		AppMandatoryUpdate	= 2, // Mandatory application update
		AppOpenInUrl		= 3, // Open page in URL
		DataBaseUpdate		= 4, // Database update
		OfferNotification	= 5, // Notification message
		Phone				= 6, // Phone number update
		AppOfferUpdate		= 7, // Offer appupdate
        /// <summary>
        /// Values are not grouped by kind: the database updates are 4 and 8, and the application
        /// updates are 1, 2, 3 and 7.
        /// </summary>
        CompleteDataBaseUpdate = 8, //Complete Database update
	}
    #endregion


	/// <summary>
	/// BuyNow is 2 and Tracking is 3, and 0 is not a member.
	/// </summary>
	public	enum	eUrlType : int
	{
        Upgrade = 1,
        BuyNow,
        Tracking,
	}
}
