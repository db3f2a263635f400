/*
 * Groups the enums used by the protection views, plus one static class of visibility arrays,
 * inside a sealed holder class. The enums cover panel visibility, web-protection state, screen
 * changes, item alignment, scans, risk levels, alerts and scan actions. Several enums tie string
 * resource keys to their members through StringValue, AlternateValue and LocalizedString
 * attributes. Code elsewhere reads those keys through the attributes rather than through the
 * member names.
 */
namespace TotalSecurity.Views
{
		/// <summary>
		/// Serves only as a container for the nested types; it declares no fields or methods of its
		/// own.
		/// </summary>
		public sealed class ProtectionEnums
	{
		/// <summary>
		/// WebProtectionCollapseVisible converts its command parameter to a string and hands it to
		/// EnumIterators.ParseEnum for this type. The member names are therefore tied to the text
		/// the view sends.
		/// </summary>
		public enum PanelVisibility
		{
			Unknown,
			Collapes,
			Visable,
			Top_Visable
		}

		public enum WebProtectionState
		{
			/// <summary>
			/// Numbering starts at 1, so an unassigned field of this type reads 0, which names no
			/// member. DisplayWebResults assigns only InfectionYellow or InfectionNotFoundGreen.
			/// </summary>
			Unknown = 1,
			InfectionYellow = 2,
			InfectionFoundRed = 3,
			InfectionNotFoundGreen = 4
		}

		/// <summary>How ChangeScreen opens a screen.</summary>
		public enum PageFlags
		{
			None,
			Unknown,
			PanelAnimation,
			SlideFromBottom,
			MinimizeMaximize,
			GenerateManually,
			Account,
			ACT_NONE,
			ACT_APPLICATIONSCREEN
		}

		/// <summary>Which page of a screen ChangeScreen opens.</summary>
		public enum PageOptions
		{
			None,
			Unknown,
			General,
			OVERVIEW,
			SlideFromBottom
		}

		public enum ItemAlignment
		{
			Unknown,
			Left,
			Right,
			Center
		}

		/// <summary>
		/// Four members carry a StringValue key; InfectionFound carries none.
		/// </summary>
		public enum ScanState
		{
			[StringValue("IDS_STATUS_UNK")]
			NotStarted,
			[StringValue("IDS_NOTIFY_TITLE2")]
			ScanStarted,
			[StringValue("IDS_POOR")]
			ScanCompletedFound,
			[StringValue("IDS_NOTIFY_TITLE3")]
			CleanStarted,
			InfectionFound
		}

		/// <summary>
		/// Explicit values run from 0 to 100 in steps of 25, so (int)RiskLevel.Moderate is 50. High
		/// and Severe share one StringValue key, so a lookup by key alone cannot tell them apart.
		/// </summary>
		public enum RiskLevel
		{
			[StringValue("IDS_STATUS_UNK")]
			None,
			[StringValue("IDS_GOOD")]
			Low = 25,
			[StringValue("IDS_MODRATE")]
			Moderate = 50,
			[StringValue("IDS_POOR")]
			High = 75,
			[StringValue("IDS_POOR")]
			Severe = 100
		}

		/// <summary>
		/// None carries no keys. ONACCESS_OFF, SCAN_PENDING, DBPROTECTION, QUICKSCAN and
		/// FIREWALL_OFF have StringValue and AlternateValue but no LocalizedString. DB_OUTDATED and
		/// NO_DB share a StringValue key, as do SCAN_PENDING and QUICKSCAN.
		/// </summary>
		public enum ProtectionAlert
		{
			None,
			[LocalizedString("IDS_PRODUCT_TRIAL_DES")]
			[StringValue("IDS_PROT_DISBALE")]
			[AlternateValue("IDS_PRODUCT_EXPIRED_DES")]
			PRODUCT_EXPIRED,
			[LocalizedString("IDS_INFECTION_SINGLE")]
			[AlternateValue("IDS_INFECTION_DES")]
			[StringValue("IDS_INFECTIONS")]
			ITEM_FOUND,
			[StringValue("IDS_RELATIME")]
			[AlternateValue("IDS_RELATIME_DES")]
			ONACCESS_OFF,
			[LocalizedString("IDS_PROTECTION_DES")]
			[AlternateValue("IDS_LIVEPROTECTION_DES")]
			[StringValue("IDS_PROTECTION_DEFINITION")]
			DB_OUTDATED,
			[LocalizedString("IDS_LIVEPROTECTION_OUT")]
			[AlternateValue("IDS_LIVEPROTECTION_NEVER")]
			[StringValue("IDS_PROTECTION_DEFINITION")]
			NO_DB,
			[AlternateValue("IDS_PROTECTION_DES")]
			[StringValue("IDS_NOSCAN_PERFORM")]
			SCAN_PENDING,
			[AlternateValue("IDS_AUTOUPDATE_DES")]
			[StringValue("IDS_AUTOUPDATE")]
			DBPROTECTION,
			[StringValue("IDS_NOSCAN_PERFORM")]
			[AlternateValue("IDS_NOSCAN_DES")]
			QUICKSCAN,
			[AlternateValue("IDS_PROTECTED_DES")]
			[StringValue("IDS_PROTECTED")]
			[LocalizedString("IDS_PROTECTED_DES_CLEAN")]
			SECURE,
			[AlternateValue("IDS_FIREWALL_TITLE_DISABLE_DESC")]
			[StringValue("IDS_FIREWALL_TITLE_DISABLE")]
			FIREWALL_OFF
		}

		/// <summary>
		/// Visibility sets of the action-center risk footer, one visible slot per state in the order
		/// NoRisk, Infected, Risk, Unknown (ActionCenterViewModel.IsVisible).
		/// </summary>
		public static class VisibilityStates
		{
			/// <summary>
			/// readonly fixes only the array reference, and the elements stay assignable. These
			/// arrays are shared by every reader, so callers must not write into them.
			/// </summary>
			public static readonly System.Windows.Visibility[] NoRisk = { System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed };
			public static readonly System.Windows.Visibility[] Infected = { System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed };
			public static readonly System.Windows.Visibility[] Risk = { System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed };
			public static readonly System.Windows.Visibility[] Unknown = { System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible };
		}

		/// <summary>
		/// Lists the scan operations, including pause, resume and cleaning steps, as named values.
		/// </summary>
		public enum ScanAction
		{
			Unknown,
			Scan,
			Scan_InfectionFound,
			StopScan,
			PauseScan,
			ResumeScan,
			Cleaning,
			CleaningStop,
			RemoveFiles,
			ScanResult
		}
	}
}
