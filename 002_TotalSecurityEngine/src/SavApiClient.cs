/*
 * Exposes exports of the native amswsccomm.dll from the savapi folder as static P/Invoke methods.
 * It sets a logging callback, authenticates, registers or unregisters remediation, reports status
 * and substatus values, and prepares an uninstall. It also keeps an integer status that is read
 * and written only through GetStatus and SetStatus. Each export sets SetLastError, so
 * Marshal.GetLastWin32Error can be read right after a call.
 */
using System.Runtime.InteropServices;

public sealed partial class SavApiClient
{
    /// <summary>
    /// Starts at 0 and changes only through SetStatus.
    /// </summary>
    private int _status;

    /// <summary>
    /// The native side keeps the delegate, so the caller must hold a reference to it for as long as
    /// logging stays active. Otherwise the garbage collector may free it while native code still
    /// calls it.
    /// </summary>
    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_set_log_callback", SetLastError = true)]
    public static extern void SetLogCallback(LogCallback pfcallback, UTLOGLEVEL level, object pctxt);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_authenticate", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int Authenticate(AuthRequest regData);

    /// <summary>
    /// All three strings are passed as null-terminated UTF-16 pointers.
    /// </summary>
    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_register_remediation", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int RegisterRemediation([MarshalAs(UnmanagedType.LPWStr)] string pszRemediationPath, [MarshalAs(UnmanagedType.LPWStr)] string pszGuiPath, [MarshalAs(UnmanagedType.LPWStr)] string uiInterfaceVer);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_update_status", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateStatus(ElamStatusType status, int uiCount);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_update_settings_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateSettingsSubstatus(ElamSubStatus status);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_update_protection_update_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateProtectionUpdateSubstatus(ElamSubStatus status);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_update_scan_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateScanSubstatus(ElamSubStatus status);

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_prepare_uninstall", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int PrepareUninstall();

    [DllImport("savapi\\amswsccomm.dll", EntryPoint = "AMSWSC_unregister_remediation", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UnregisterRemediation();

    protected int GetStatus()
    {
        return _status;
    }

    protected void SetStatus(int status)
    {
        _status = status;
    }

    /// <summary>
    /// Uses cdecl to match the native caller. Because no CharSet is set, both strings are marshaled
    /// from ANSI text.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogCallback(UTLOGLEVEL pszLevel, string pszMsg, string pszDetail);
}
