using System;
using System.Collections.Generic;

namespace TotalSecurity.Views
{
	/// <summary>Settings objects by name; "ProductSettings" holds the offered apps.</summary>
	public static class SettingsRegistry
	{
		private static readonly Dictionary<string, object> settings = new Dictionary<string, object>
		{
			{ "ProductSettings", new ProductSettingsStore() }
		};

		/// <summary>Null for a name nothing is registered under.</summary>
		public static object GetSetting(string name)
		{
			object value;
			settings.TryGetValue(name, out value);
			return value;
		}
	}

	/// <summary>
	/// Apps the action center offers next to the downloaded offers (matched by SExeName against
	/// the installed programs). Nothing in the code fills the list.
	/// </summary>
	[Serializable]
	public sealed class ProductSettingsStore
	{
		public List<ActDisplayModel> OfferApps = new List<ActDisplayModel>();

		/// <summary>
		/// All offered apps: ActDisplayModel carries no alignment or flags to select by, so the
		/// arguments (as ActionCenterViewModel passes them) select nothing.
		/// </summary>
		public IEnumerable<ActDisplayModel> GetOfferApps(ProtectionEnums.ItemAlignment alignment, bool enabled, bool registered)
		{
			return this.OfferApps;
		}
	}

	/// <summary>Tags for action-center cards.</summary>
	public static class LockHelper
	{
		/// <summary>A new unique tag, or Guid.Empty when unique is false.</summary>
		public static object NewTag(bool unique)
		{
			return unique ? Guid.NewGuid() : Guid.Empty;
		}
	}
}
