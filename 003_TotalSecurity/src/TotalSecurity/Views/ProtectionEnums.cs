namespace TotalSecurity.Views
{
		/// <summary>
		/// Sealed holder for nested enums; it declares no members of its own.
		/// </summary>
		public sealed class ProtectionEnums
	{
		/// <summary>
		/// WebProtectionCollapseVisible obtains values of this type from the string form of a
		/// command parameter.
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
			/// Numbering starts at 1, so a default value of 0 matches no member.
			/// </summary>
			Unknown = 1,
			InfectionYellow = 2,
			InfectionFoundRed = 3,
			InfectionNotFoundGreen = 4
		}

		public enum ItemAlignment
		{
			Unknown,
			Left,
			Right,
			Center
		}

		public enum ScanState
		{
			[LabelAttribute2("IDS_STATUS_UNK")]
			NotStarted,
			[LabelAttribute2("IDS_NOTIFY_TITLE2")]
			ScanStarted,
			[LabelAttribute2("IDS_POOR")]
			ScanCompletedFound,
			[LabelAttribute2("IDS_NOTIFY_TITLE3")]
			CleanStarted,
			/// <summary>
			/// The only state without a label attribute.
			/// </summary>
			InfectionFound
		}

		/// <summary>
		/// None is 0 and the levels step by 25 up to 100; High and Severe share one label.
		/// </summary>
		public enum RiskLevel
		{
			[LabelAttribute2("IDS_STATUS_UNK")]
			None,
			[LabelAttribute2("IDS_GOOD")]
			Low = 25,
			[LabelAttribute2("IDS_MODRATE")]
			Moderate = 50,
			[LabelAttribute2("IDS_POOR")]
			High = 75,
			[LabelAttribute2("IDS_POOR")]
			Severe = 100
		}

		/// <summary>
		/// Implicit values follow declaration order, so inserting a member renumbers every member
		/// after it.
		/// </summary>
		public enum ProtectionAlert
		{
			None,
			[sf("IDS_PRODUCT_TRIAL_DES")]
			[LabelAttribute2("IDS_PROT_DISBALE")]
			[LabelAttribute("IDS_PRODUCT_EXPIRED_DES")]
			PRODUCT_EXPIRED,
			[sf("IDS_INFECTION_SINGLE")]
			[LabelAttribute("IDS_INFECTION_DES")]
			[LabelAttribute2("IDS_INFECTIONS")]
			ITEM_FOUND,
			[LabelAttribute2("IDS_RELATIME")]
			[LabelAttribute("IDS_RELATIME_DES")]
			ONACCESS_OFF,
			[sf("IDS_PROTECTION_DES")]
			[LabelAttribute("IDS_LIVEPROTECTION_DES")]
			[LabelAttribute2("IDS_PROTECTION_DEFINITION")]
			DB_OUTDATED,
			[sf("IDS_LIVEPROTECTION_OUT")]
			[LabelAttribute("IDS_LIVEPROTECTION_NEVER")]
			[LabelAttribute2("IDS_PROTECTION_DEFINITION")]
			NO_DB,
			[LabelAttribute("IDS_PROTECTION_DES")]
			[LabelAttribute2("IDS_NOSCAN_PERFORM")]
			SCAN_PENDING,
			[LabelAttribute("IDS_AUTOUPDATE_DES")]
			[LabelAttribute2("IDS_AUTOUPDATE")]
			DBPROTECTION,
			[LabelAttribute2("IDS_NOSCAN_PERFORM")]
			[LabelAttribute("IDS_NOSCAN_DES")]
			QUICKSCAN,
			[LabelAttribute("IDS_PROTECTED_DES")]
			[LabelAttribute2("IDS_PROTECTED")]
			[sf("IDS_PROTECTED_DES_CLEAN")]
			SECURE,
			[LabelAttribute("IDS_FIREWALL_TITLE_DISABLE_DESC")]
			[LabelAttribute2("IDS_FIREWALL_TITLE_DISABLE")]
			FIREWALL_OFF
		}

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
