using System.Runtime.InteropServices;

public sealed partial class ElamCommands
{
    /// <summary>
    /// The Security Center commands ExecuteCommand runs, and the status items SetWSCStatus keeps.
    /// </summary>
    public enum ElamCommand
    {
        AUTHENTICATE,
        REGISTER,
        UPDATE_UB_STATUS,
        UPDATE_SETTINGS_SUBSTATUS,
        UPDATE_PROTECTION_UPDATE_SUBSTATUS,
        UPDATE_SCAN_SUBSTATUS,
        UNINSTALL,
        UNREGISTER,
        onaccesscontrol,
        onaccessstauts,
        protectionUpdSubStatus,
        scansubstauts,
        dbupdstauts
    }
}

public sealed partial class SavApiClient
{
    /// <summary>The product's state as Security Center shows it.</summary>
    public enum ElamStatusType
    {
        lsENABLED = 0,
        lsDISABLED = 1
    }

    /// <summary>A sub-status (settings, protection update, scan) as the status file keeps it.</summary>
    public enum ElamSubStatus
    {
    }

    /// <summary>The level of a message the library logs.</summary>
    public enum UTLOGLEVEL
    {
    }

    /// <summary>The authentication request: the token file, the application key and its type.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public sealed class AuthRequest
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pBufAuthTokenFile;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pBufApplicationKey;

        public uint ucType;

        public uint ucReserved2;
    }
}
