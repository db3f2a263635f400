/*
 * Opens a registry hive root as a RegistryKey in a chosen 32- or 64-bit view. The default view
 * returns the Registry class's static keys. Otherwise RegOpenKeyEx opens the predefined hive
 * handle with a WOW64 flag, and the native handle is wrapped into a RegistryKey through non-public
 * framework members found by reflection, trying three shapes in turn. A missing key yields null
 * and other error codes throw.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;

public sealed partial class RegistryHelper
{
	/// <summary>
	/// Returns a Win32 error code, zero on success, and hands back a native handle the caller must
	/// wrap or close.
	/// </summary>
	[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
	public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, uint sam, out IntPtr phkResult);

	/// <summary>
	/// Supported RegistryHive enumerators
	/// </summary>
	private static Dictionary<RegistryHive, UIntPtr> m_Hives = new Dictionary<RegistryHive, UIntPtr>()
	{
		{ RegistryHive.ClassesRoot, new UIntPtr(0x80000000u) },
		{ RegistryHive.CurrentConfig, new UIntPtr(0x80000005u) },
		{ RegistryHive.CurrentUser, new UIntPtr(0x80000001u) },
		{ RegistryHive.DynData, new UIntPtr(0x80000006u) },
		{ RegistryHive.LocalMachine, new UIntPtr(0x80000002u) },
		{ RegistryHive.PerformanceData, new UIntPtr(0x80000004u) },
		{ RegistryHive.Users, new UIntPtr(0x80000003u) },
	};

	/// <summary>
	/// Which registry view a hive is opened in.
	/// </summary>
	public enum RegistryViewKind
	{
		Default,
		Registry32,
		Registry64
	}

	/// <summary>
	/// Access rights asked for when a key is opened, with the WOW64 view bits.
	/// </summary>
	[Flags]
	public enum Wow64AccessFlags
	{
		/// <summary>
		/// Query matches KEY_QUERY_VALUE; the other two are the KEY_WOW64_64KEY and KEY_WOW64_32KEY
		/// view bits.
		/// </summary>
		Query = 0x0001,
		Wow64_64Key = 0x0100,
		Wow64_32Key = 0x0200
	}

	/// <summary>
	/// Supported Registry Rights
	/// </summary>
	private static Dictionary<RegistryViewKind, Wow64AccessFlags> m_Options = new Dictionary<RegistryViewKind, Wow64AccessFlags>()
	{
		{ RegistryViewKind.Registry64, Wow64AccessFlags.Wow64_64Key },
		{ RegistryViewKind.Registry32, Wow64AccessFlags.Wow64_32Key },
	};
	/// <summary>
	/// Opens a RegistryKey that represents the requested hive with options for WOW64.
	/// </summary>
	/// <param name="hKey">The HKEY to open.</param>
	/// <param name="options">WOW64 access mode.</param>
	/// <returns>The requested RegistryKey.</returns>
	public static RegistryKey OpenHiveKey(RegistryHive hKey, RegistryViewKind options)
	{
		if (options == RegistryViewKind.Default) {
			switch (hKey) {
				case RegistryHive.ClassesRoot:
					return Registry.ClassesRoot;
				case RegistryHive.CurrentConfig:
					return Registry.CurrentConfig;
				case RegistryHive.CurrentUser:
					return Registry.CurrentUser;
				case RegistryHive.DynData:
					return Registry.DynData;
				case RegistryHive.LocalMachine:
					return Registry.LocalMachine;
				case RegistryHive.PerformanceData:
					return Registry.PerformanceData;
				case RegistryHive.Users:
					return Registry.Users;
			}
		}

		// The map holds the predefined HKEY values; a hive outside it throws KeyNotFoundException
		// here.
		UIntPtr pHKey = m_Hives[hKey];

		if (ScanUtils.IsXpOrLater()) {
			Wow64AccessFlags rights = Wow64AccessFlags.Query | m_Options[options];
			IntPtr ptr = IntPtr.Zero;
			// An empty subkey opens the hive itself; LocalMachine in Registry32, for example, asks
			// for rights 0x0201.
			var ret = RegOpenKeyEx(pHKey, string.Empty, 0, (uint)rights, out ptr);
			if (ret == 0) {

				var safeRegistryHandleType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType(StringTable.GetString2(1544424002));
				// The true argument makes the safe handle own ptr and close it when released.
				var ctor = safeRegistryHandleType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(IntPtr), typeof(bool) }, null)
						 ?? safeRegistryHandleType.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(IntPtr), typeof(bool) }, null);

				var safeHandle = ctor.Invoke(new object[] { ptr, true });

				var registryKeyConstructor = typeof(RegistryKey).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { safeRegistryHandleType, typeof(bool) }, null);

				var constructorWithBoolean = typeof(RegistryKey).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(IntPtr), typeof(bool), typeof(bool), typeof(bool), typeof(bool) }, null);

				object readKey;

				// This shape takes the raw pointer, so the safe handle is marked invalid to keep
				// it from closing the same pointer out from under the key; the last argument flags
				// a PerformanceData hive.
				if (constructorWithBoolean != null) {
					readKey = constructorWithBoolean.Invoke(new object[] { ptr, true, false, false, pHKey == m_Hives[RegistryHive.PerformanceData] });
					((SafeHandle)safeHandle).SetHandleAsInvalid();
				} else if (registryKeyConstructor != null) {
					readKey = registryKeyConstructor.Invoke(new object[] { safeHandle, true });
				} else {
					// Last resort: a public static factory, named by a stored string, that takes
					// the safe handle.
					var makeRegistryKeyInfo = typeof(RegistryKey).GetMethod(StringTable.GetString2(1544457737), BindingFlags.Static | BindingFlags.Public, null, new Type[] { safeRegistryHandleType }, null);
					readKey = makeRegistryKeyInfo.Invoke(null, new object[] { safeHandle });
				}

				FieldInfo driverKeyField = typeof(RegistryKey).GetField(StringTable.GetString2(1544457752), BindingFlags.Instance | BindingFlags.NonPublic);
				// Frameworks without this field skip the step.
				if (driverKeyField != null)
				{
					driverKeyField.SetValue(readKey, string.Empty);
				}

				return (RegistryKey)readKey;

			} else if (ret == 2) {
				// Error code 2 (ERROR_FILE_NOT_FOUND) gives null instead of an exception.
				return null;
			} else {
				// Any other code becomes a Win32Exception carrying that code's system message.
				throw new Win32Exception(ret);
			}
		} else {
			throw new PlatformNotSupportedException(StringTable.GetString2(1544457770));
		}
	}
}
