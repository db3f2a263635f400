/*
 * Declares the native calls and marshalled layouts used to list devices in a setup class, read and
 * build their driver lists, install or update driver packages, and query or re-enumerate device
 * nodes. A caller opens a device information set with SetupDiGetClassDevs, walks it with
 * SetupDiEnumDeviceInfo from index 0, builds and walks each device's driver list, and releases the
 * lists with SetupDiDestroyDriverInfoList and SetupDiDestroyDeviceInfoList. Each structure passed
 * in carries a Size field that the caller fills from Marshal.SizeOf before the call, because the
 * native side checks it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// PInvoke declarations for device enumeration and driver installation
/// </summary>
public sealed partial class SetupApi
{
    /// <summary>
    /// Failure comes back as INVALID_HANDLE_VALUE, which is -1 rather than zero, so a zero test
    /// alone does not catch it.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, ClassDevsFlags flags);

    /// <summary>
    /// This overload marshals the enumerator as a Unicode string, so a caller can limit the set to
    /// one enumerator instead of passing IntPtr.Zero.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, ClassDevsFlags flags);

    /// <summary>
    /// EntryPoint fixes the export name, so this second managed name reaches the same native
    /// function with the same arguments as the first overload.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr SetupDiGetClassDevsAlt(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, ClassDevsFlags flags);

    /// <summary>
    /// memberIndex rises by one from 0 until the call fails with ERROR_NO_MORE_ITEMS; a nonzero
    /// return means a device was filled in, and deviceInfoData.Size must be set before the first
    /// call.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
    public static extern IntPtr SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, int memberIndex, ref DeviceInfoData deviceInfoData);

    /// <summary>
    /// No CharSet is given, so C# defaults to Ansi and the buffer's ByValTStr holds ANSI text of at
    /// most 1024 bytes; propertyBufferSize is that byte count.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryProperty", SetLastError = true)]
    public static extern IntPtr SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, DeviceRegistryProperty property, IntPtr propertyRegDataType, ref RegistryPropertyBuffer propertyBuffer, int propertyBufferSize, int requiredSize);

    /// <summary>
    /// Without a CharSet the StringBuilder marshals as ANSI; classDescriptionSize is its capacity
    /// in characters, and requiredSize receives the length the description needs.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDescription")]
    internal static extern IntPtr SetupDiGetClassDescription(ref Guid classGuid, StringBuilder classDescription, uint classDescriptionSize, ref int requiredSize);

    /// <summary>
    /// ClassImageList is a class, so it already travels by reference; [In, Out] copies the filled
    /// ImageList handle back into the managed object.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassImageList", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetClassImageList([In, Out] ClassImageList classImageListData);

    /// <summary>
    /// The large icon handle belongs to the caller and is released with DestroyIcon; miniIconIndex
    /// picks the class's entry in the mini-icon bitmap.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiLoadClassIcon", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int SetupDiLoadClassIcon(ref Guid classGuid, out IntPtr largeIcon, out int miniIconIndex);

    [DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
    public static extern int DestroyIcon(IntPtr hIcon);

    /// <summary>
    /// driverType 1 builds the class driver list and 2 the compatible list; enumeration and
    /// destruction must use the same type as the build.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiBuildDriverInfoList", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiBuildDriverInfoList(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, int driverType);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDriverInfo", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiEnumDriverInfo(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, int driverType, int memberIndex, ref DriverInfoData driverInfoData);

    /// <summary>
    /// The two overloads differ only in packing; HardwareId has room for one character, so the
    /// variable-length ID list that follows it in native memory is not read through this struct.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDriverInfoDetail", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetDriverInfoDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref DriverInfoData driverInfoData, ref DriverInfoDetail driverInfoDetailData, int driverInfoDetailDataSize, ref IntPtr requiredSize);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDriverInfoDetail", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetDriverInfoDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref DriverInfoData driverInfoData, ref DriverInfoDetailPacked driverInfoDetailData, int driverInfoDetailDataSize, ref IntPtr requiredSize);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDriverInstallParams", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetDriverInstallParams(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref DriverInfoData driverInfoData, ref DriverInstallParams driverInstallParams);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDriverInfoList", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiDestroyDriverInfoList(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, int driverType);

    /// <summary>
    /// rebootRequired comes back true when the update needs a restart; hardwareId must match an ID
    /// reported by the device for it to be updated.
    /// </summary>
    [DllImport("newdev.dll", EntryPoint = "UpdateDriverForPlugAndPlayDevices", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool UpdateDriverForPlugAndPlayDevices(IntPtr hwndParent, string hardwareId, string fullInfPath, int installFlags, ref bool rebootRequired);

    /// <summary>
    /// When deviceInstanceIdSize is too small the call fails and requiredSize gives the characters
    /// needed, including the terminating null.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInstanceId", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, StringBuilder deviceInstanceId, int deviceInstanceIdSize, out int requiredSize);

    [DllImport("setupapi.dll", EntryPoint = "SetupVerifyInfFile", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupVerifyInfFile(string infName, ref InfVerificationInfo altPlatformInfo, ref InfSignerInfo infSignerInfo);

    /// <summary>
    /// Returns 0 (CR_SUCCESS) on success; status receives the node's DN_ flags and problemNumber
    /// its problem code, for a devInst taken from DeviceInfoData.DevInst.
    /// </summary>
    [DllImport("setupapi.dll", EntryPoint = "CM_Get_DevNode_Status", SetLastError = true)]
    public static extern int CM_Get_DevNode_Status(out uint status, out uint problemNumber, uint devInst, int flags);

    /// <summary>
    /// The DLL is loaded from a relative path, and only the build matching the process bitness can
    /// load, so a mismatched pick throws BadImageFormatException at the first call.
    /// </summary>
    [DllImport("dp\\difxapi.dll", EntryPoint = "DriverPackageInstall", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int DriverPackageInstall([MarshalAs(UnmanagedType.LPTStr)] string driverPackageInfPath, int flags, IntPtr installerInfo, out bool needReboot);

    [DllImport("dp\\difxapi64.dll", EntryPoint = "DriverPackageInstall", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int DriverPackageInstall64([MarshalAs(UnmanagedType.LPTStr)] string driverPackageInfPath, int flags, IntPtr installerInfo, out bool needReboot);

    /// <summary>
    /// CharSet.Auto marshals as Unicode on Windows NT; destInfPath receives the path under which
    /// the package sits in the driver store.
    /// </summary>
    [DllImport("dp\\difxapi.dll", EntryPoint = "DriverPackageGetPath", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int DriverPackageGetPath([MarshalAs(UnmanagedType.LPTStr)] string driverPackageInfPath, StringBuilder destInfPath, out int numOfChars);

    [DllImport("dp\\difxapi64.dll", EntryPoint = "DriverPackageGetPath", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int DriverPackageGetPath64([MarshalAs(UnmanagedType.LPTStr)] string driverPackageInfPath, StringBuilder destInfPath, out int numOfChars);

    /// <summary>
    /// A 0 return means devInst now holds the node handle; the device ID string is marshalled as
    /// ANSI because no CharSet is given.
    /// </summary>
    [DllImport("CfgMgr32.dll", EntryPoint = "CM_Locate_DevNode", SetLastError = true)]
    public static extern int CM_Locate_DevNode(ref int devInst, string deviceId, int flags);

    /// <summary>
    /// Flags 0 asks for a normal re-enumeration of the node's subtree, so newly installed drivers
    /// are matched to devices.
    /// </summary>
    [DllImport("CfgMgr32.dll", EntryPoint = "CM_Reenumerate_DevNode", SetLastError = true)]
    public static extern int CM_Reenumerate_DevNode(int devInst, int flags);

    /// <summary>SetupDiGetClassDevs's DIGCF_ flags; no caller names one.</summary>
    [Flags]
    public enum ClassDevsFlags
    {
    }

    /// <summary>SetupDiGetDeviceRegistryProperty's SPDRP_ property codes; no caller names one.</summary>
    public enum DeviceRegistryProperty
    {
    }

    /// <summary>The class image list's data; the caller sets Size to Marshal.SizeOf of this class.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public sealed class ClassImageList
    {
        public int Size;
        public IntPtr ImageList;
        public UIntPtr Reserved;
    }

    /// <summary>
    /// Without a StructLayout CharSet this struct marshals as Ansi, so SizeConst counts 1024 bytes.
    /// </summary>
    public struct RegistryPropertyBuffer
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Value;
    }

    public struct DeviceClassInfo
    {
        internal int Size;
        internal int Flags;
        internal int Index;
        internal Guid ClassGuid;
        internal short Reserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct InfVerificationInfo
    {
        public int Flags;
        public int Mode;
        public int Count;
        public int Offset;
        public int Length;
        public int Status;
        public int Reserved;
    }

    /// <summary>
    /// Reserved is pointer-sized, so Size is 28 in a 32-bit process and 32 in a 64-bit one, where
    /// four bytes of padding follow DevInst.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DeviceInfoData
    {
        public uint Size;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    /// <summary>
    /// Pack 4 removes alignment padding before DriverVersion: in a 32-bit process the fields sum to
    /// 12, then three 512-byte strings, then 8 and 8, or 1564 bytes, with DriverVersion at offset
    /// 1556 instead of 1560.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    public struct DriverInfoData
    {
        public int Size;
        public int DriverType;
        public IntPtr Reserved;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Description;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string MfgName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ProviderName;
        public System.Runtime.InteropServices.ComTypes.FILETIME DriverDate;
        public long DriverVersion;
    }

    /// <summary>
    /// In a 64-bit process Pack 8 moves Reserved from offset 20 to 24 and rounds the size up to a
    /// multiple of 8, while the packed twin keeps every field back to back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    public struct DriverInfoDetail
    {
        public int Size;
        public System.Runtime.InteropServices.ComTypes.FILETIME InfDate;
        public int CompatIdsOffset;
        public int CompatIdsLength;
        public IntPtr Reserved;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SectionName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string InfFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DrvDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1)]
        public string HardwareId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct DriverInfoDetailPacked
    {
        public int Size;
        public System.Runtime.InteropServices.ComTypes.FILETIME InfDate;
        public int CompatIdsOffset;
        public int CompatIdsLength;
        public IntPtr Reserved;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SectionName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string InfFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DrvDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1)]
        public string HardwareId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct InfSignerInfo
    {
        public int Size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string CatalogFile;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DigitalSigner;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DigitalSignerVersion;
        public int SignerScore;
    }

    /// <summary>
    /// PrivateData is pointer-sized, so the size is 20 in a 32-bit process and 32 in a 64-bit one
    /// after padding before PrivateData and at the end.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DriverInstallParams
    {
        public int Size;
        public int Rank;
        public int Flags;
        public IntPtr PrivateData;
        public int Reserved;
    }

    /// <summary>
    /// CharSet.Auto gives Unicode, so dbcc_name holds up to 255 UTF-16 characters, and dbcc_size is
    /// set to the marshalled size before use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string dbcc_name;
    }

    /// <summary>
    /// These three fields match the first three of DEV_BROADCAST_DEVICEINTERFACE, so a broadcast
    /// can be read as this header first and then, once dbch_DeviceType is known, as the longer
    /// structure.
    /// </summary>
    public struct DEV_BROADCAST_HDR
    {
        public uint dbch_Size;
        public uint dbch_DeviceType;
        public uint dbch_Reserved;
    }
}
