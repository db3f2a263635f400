/*
 * Declares enums across four namespaces. They cover registration status tagged with resource keys,
 * serializable IPC progress stages, upgrader download, notification, upgrade and URL kinds, and
 * web browser and extension actions.
 */
using System;

namespace TotalSecurityEngine.Base {
// Types
public enum eRegStats : int {

	// Fields
	[StringTag("IDS_TRIAL_VERSION")]
	Trial = 1,
	/// <summary>
	/// eRegStats starts at 1, so default(eRegStats), the value 0, matches no named member.
	/// </summary>
	[StringTag("IDS_REGISTERD")]
	Registered = 2,
	[StringTag("IDS_TRIALEXPIRED")]
	TrialExpired = 3,
	[StringTag("IDS_SUBSCRIPTIONEXPIRED")]
	SubscriptionExpired = 4
}
}

namespace TotalSecurityEngine.IPC {
// Types
[Serializable()]
public enum eProgressType : int {

	// Fields
	ProgressScanStart = 0,
	/// <summary>
	/// The member above, ProgressScanStart = 0, is the value default(eProgressType) yields.
	/// </summary>
	ProgressInitialize = 1,
	ProgressScanning = 2,
	ProgressItemFound = 3,
	ProgressComplete = 4,
	ProgressError = 5,
	ProgressStop = 6,
	ExternalDeviceError = 7
}

}



namespace TotalSecurityEngine.Upgrader {
// Types
public enum eDownloadStatus : int {

	// Fields
	NotStarted = 0,
	/// <summary>
	/// NotStarted = 0 above is the default value of an eDownloadStatus.
	/// </summary>
	Success = 1,
	Failed = 2,
	PartialDownload = 3,
	DownloadAborted = 4
}

public enum eNotifyDisplayStyle : int {

	// Fields
	BottomToTop = 0,
	RightToLeft = 1,
	ConterScreen = 2
}

public enum eNotifyDisplayType : int {

	// Fields
	ShowNag = 1,
	/// <summary>
	/// eNotifyDisplayType, like eNotifyType and eUrlType, starts at 1, so 0 is not a named value.
	/// </summary>
	DirectDownload = 2,
	OpenInBrowser = 3
}

public enum eNotifyType : int {

	// Fields
	ShowInRegisterOnly = 1,
	ShowInTrialOnly = 2,
	ShowAlways = 3
}

public enum eType : int {

	// Fields
	File = 0,
	Folder = 1,
	DigitalSignature = 2
}

public enum eUpgradeType : int {

	// Fields
	None = 0,
	ApplicationUpdate = 1,
	AppMandatoryUpdate = 2,
	AppOpenInUrl = 3,
	DataBaseUpdate = 4,
	OfferNotification = 5,
	Phone = 6,
	AppOfferUpdate = 7,
	/// <summary>
	/// Values run sequentially from 0 to 8 and are not bit flags, so CompleteDataBaseUpdate = 8 is
	/// unrelated to DataBaseUpdate = 4.
	/// </summary>
	CompleteDataBaseUpdate = 8
}

public enum eUrlType : int {

	// Fields
	Upgrade = 1,
	BuyNow = 2,
	Tracking = 3
}

}

namespace TotalSecurityEngine.WebBase {
// Types
public enum eBrowserType : int {

	// Fields
	Unknown = 0,
	/// <summary>
	/// Each browser value carries a StringTag icon key and a Label resource key, while Unknown = 0
	/// has neither.
	/// </summary>
	[StringTag("InternetExplorerIco")]
	[Label("IDS_INTERNET_EXPLORER")]
	InternetExplorer = 1,
	[Label("IDS_MOZILLA_FIREFOX")]
	[StringTag("FirefoxIco")]
	Firefox = 2,
	[StringTag("GoogleChromeIco")]
	[Label("IDS_GOOGLE_CHROME")]
	GoogleChrome = 3
}
public enum eExtensionStatActionRequired : int {

	// Fields
	None = 0,
	EnableNow = 1,
	InstallNow = 2
}
}
