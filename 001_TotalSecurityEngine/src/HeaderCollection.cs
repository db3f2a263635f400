/*
 * Stores string key/value pairs in insertion order and looks them up by key without regard to
 * case.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using TotalSecurityEngine.Settings;

public sealed class HeaderCollection: List<KeyValuePair<String, String>>
{
	public HeaderCollection ()
	{
	}

	public void SetEntry (String key, String value)
	{
		this [key] = value;
	}

	public void RemoveEntry (String key)
	{
		String lowerKey = key.ToLowerInvariant ();
		for (Int32 index = 0; index < this.Count; index++) {
			if (this [index].Key.ToLowerInvariant () == lowerKey) {
				this.RemoveAt (index);
				return;
			}
		}
	}

	/// <summary>
	/// Setting appends a pair even when the key exists, and reads return the earliest match, so
	/// after setting "A" and then "a", this["a"] still yields the first value.
	/// </summary>
	public String this [String key] {
		get {
			String lowerKey = key.ToLowerInvariant ();
			foreach (var entry in this) {
				if (entry.Key.ToLowerInvariant () == lowerKey) {
					return entry.Value;
				}
			}
			return null;
		}
		set { this.Add (new KeyValuePair<String, String> (key, value)); }
	}
}
