/*
 * Binds managed calls to a native library found through a path relative to the application. The
 * bound calls register a log callback, authenticate, register and unregister remediation commands,
 * report engine status and three substatus kinds, and prepare for uninstall. Each import except
 * the log setter returns the native int result unchanged. SetLastError keeps the native error
 * readable through Marshal.GetLastWin32Error right after a call. One integer status code is kept
 * per instance behind protected accessors.
 */
using System.Runtime.InteropServices;

public sealed partial class AmswscNative
{
    #region Native Methods Decl

    /// <summary>
    /// The path is relative, so the native library search order resolves it from the application's
    /// location. If the file is not found there, calls to every import below fail with
    /// DllNotFoundException.
    /// </summary>
    private const string LibraryPath = "savapi\\amswsccomm.dll";

    /// <summary>
    /// The log callback.
    /// </summary>
    /// <param name="component_">
    /// The component.
    /// </param>
    /// <param name="function_">
    /// The function.
    /// </param>
    /// <param name="message_">
    /// The message.
    /// </param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogCallback(LogComponent component_, string function_, string message_);

    /// <summary>
    /// The native side keeps only a pointer to the marshalled delegate. The caller must therefore
    /// keep the delegate instance referenced for as long as logging can happen, or the garbage
    /// collector may reclaim it.
    /// </summary>
    [DllImport(LibraryPath, EntryPoint = "AMSWSC_set_log_callback", SetLastError = true)]
    public static extern void SetLogCallback(LogCallback callback_, LogComponent component_, object object_);

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_authenticate", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int Authenticate(AuthRequest key_);

    /// <summary>
    /// Each command string is passed as a null-terminated wide-character pointer, and a null string
    /// is passed as a null pointer.
    /// </summary>
    [DllImport(LibraryPath, EntryPoint = "AMSWSC_register_remediation", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int RegisterRemediation([MarshalAs(UnmanagedType.LPWStr)] string scan_, [MarshalAs(UnmanagedType.LPWStr)] string remediate_, [MarshalAs(UnmanagedType.LPWStr)] string cleanup_);

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_update_status", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateStatus(EngineCommand status_, int reason_);

    /// <summary>
    /// This import and the next two share the EngineTarget argument type and differ only in entry
    /// point.
    /// </summary>
    [DllImport(LibraryPath, EntryPoint = "AMSWSC_update_settings_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateSettingsSubstatus(EngineTarget pArgs);

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_update_protection_update_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateProtectionUpdateSubstatus(EngineTarget pArgs);

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_update_scan_substatus", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UpdateScanSubstatus(EngineTarget pArgs);

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_prepare_uninstall", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int PrepareUninstall();

    [DllImport(LibraryPath, EntryPoint = "AMSWSC_unregister_remediation", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int UnregisterRemediation();

    #endregion

    #region Attrib Decl

    /// <summary>
    /// Stays 0 until SetStatusCode is called.
    /// </summary>
    private int statusCode;

    #endregion

    #region Public Methods

    /// <summary>
    /// The check error.
    /// </summary>
    /// <returns>
    /// The <see cref="int"/>.
    /// </returns>
    protected int GetStatusCode()
    {
        return this.statusCode;
    }

    /// <summary>
    /// The set error.
    /// </summary>
    /// <param name="error">
    /// The error.
    /// </param>
    protected void SetStatusCode(int error)
    {
        this.statusCode = error;
    }

    #endregion
}
