/*
 * Drives the security-center integration through one entry point, ApplyProtectionAction, which
 * holds a write lock so that only one action runs at a time and then dispatches on the action
 * kind. Authentication and remediation registration come first: they set
 * RegionCatalog.IsAuthenticated and IsRemediationRegistered, and the status, settings,
 * protection-update and scan updates check both flags before calling the native layer. Until both
 * flags are set, those updates return false. On Windows 8 and later the AmswscNative calls are
 * used. On earlier systems authentication is simply marked done, and registration and status
 * changes run an external tool through RegionCatalog.RunTool. StartMonitorThread runs one status
 * report on a background thread, which reads the stored status and pushes the main status and then
 * the substatuses.
 */
using System;
using System.IO;
using System.Threading;
using TotalSecurityEngine.Engine;

/// <summary>
/// Authenticates with the security center, applies protection status updates
/// and reports the engine status from a background thread.
/// </summary>
public sealed partial class ProtectionController
{
    #region members
    /// <summary>
    /// Background thread started by StartMonitorThread; each call replaces this reference with a
    /// new thread.
    /// </summary>
    private static Thread th = null;
    /// <summary>
    /// Shared lock whose write side serializes every ApplyProtectionAction call, whatever thread it
    /// comes from.
    /// </summary>
    private static ReaderWriterLockSlim rw = new ReaderWriterLockSlim();
    /// <summary>
    /// Set while ReportEngineStatus runs, so a second report polls every two seconds until the
    /// first one finishes; cleared in its finally block.
    /// </summary>
    private static bool isExec = false;
    #endregion

    #region New Calls

    /// <summary>
    /// Returns true only when the chosen step reports 0. A missing precondition, a non-zero code,
    /// an unknown action or an exception all give false. status is cast to the native command or
    /// target enum. flag is read only by UpdateStatus on Windows 8 or later, and that branch
    /// overwrites it first.
    /// </summary>
    internal static bool ApplyProtectionAction(ProtectionAction action, int status, int flag)
    {
        int res = -1;
        bool ret = false;
        ScanEnvironment environment = new ScanEnvironment();

        try
        {
            rw.EnterWriteLock(); /* Only one operation handled */
            switch (action)
            {
                case ProtectionAction.Authenticate:
                    if (InitializeAuthentication() == 0)
                    {
                        ret = true;
                    }
                    break;
                case ProtectionAction.RegisterRemediation:
                    if (InitializeRemediation() == 0)
                    {
                        ret = true;
                    }
                    break;
                case ProtectionAction.UpdateStatus:
                    // Both flags are set only by InitializeAuthentication and
                    // InitializeRemediation, so status updates are skipped until both of those
                    // actions have succeeded.
                    if (RegionCatalog.IsAuthenticated && RegionCatalog.IsRemediationRegistered)
                    {
                        if (RegionCatalog.Helper.IsWindows8OrLater())
                        {
                            // The caller's flag is replaced: it becomes 1 for a valid license and
                            // is then forced to 0 for a trial user, so a licensed trial still
                            // reports 0.
                            flag = RegionCatalog.GetLicenseStatus() ? 1 : 0;
                            if (RegionCatalog.IsTrialUser())
                            {
                                flag = 0;
                            }
                            res = AmswscNative.UpdateStatus((AmswscNative.EngineCommand)status, flag);
                            RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544454085), status, res, flag);
                            if (res == 0)
                            {
                                ret = true;
                            }
                        }
                        else
                        {
                            // Before Windows 8, status picks one of three tool arguments: one for
                            // 0, one for 2, and one for every other value. The tool's exit code is
                            // only logged, so ret stays false on this path.
                            string arguments = string.Empty;
                            if (status == 0)
                            {
                                arguments = StringTable.GetString2(1544453144);
                            }
                            else if (status == 2)
                            {
                                arguments = StringTable.GetString2(1544453162);
                            }
                            else
                            {
                                arguments = StringTable.GetString2(1544453179);
                            }
                            int exitCode = RegionCatalog.RunTool(StringTable.GetString2(1544453188), arguments, false, true, true, false);
                            RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453215), arguments, exitCode);
                        }
                    }
                    break;
                case ProtectionAction.UpdateSettings:
                    if (RegionCatalog.IsAuthenticated && RegionCatalog.IsRemediationRegistered)
                    {
                        res = AmswscNative.UpdateSettingsSubstatus((AmswscNative.EngineTarget)status);
                        RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453254), status, res);
                        if (res == 0)
                        {
                            ret = true;
                        }
                    }
                    break;
                case ProtectionAction.UpdateProtectionUpdate:
                    if (RegionCatalog.IsAuthenticated && RegionCatalog.IsRemediationRegistered)
                    {
                        res = AmswscNative.UpdateProtectionUpdateSubstatus((AmswscNative.EngineTarget)status);
                        RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453337), status, res);
                        if (res == 0)
                        {
                            ret = true;
                        }
                    }
                    break;
                case ProtectionAction.UpdateScan:
                    if (RegionCatalog.IsAuthenticated && RegionCatalog.IsRemediationRegistered)
                    {
                        res = AmswscNative.UpdateScanSubstatus((AmswscNative.EngineTarget)status);
                        RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453435), status, res);
                        if (res == 0)
                        {
                            ret = true;
                        }
                    }
                    break;
                // Preparing for uninstall and unregistering need only authentication, not a
                // registered remediation.
                case ProtectionAction.PrepareUninstall:
                    if (RegionCatalog.IsAuthenticated)
                    {
                        res = AmswscNative.PrepareUninstall();
                        RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453514), res);
                        if (res == 0)
                        {
                            ret = true;
                        }
                    }
                    break;
                case ProtectionAction.UnregisterRemediation:
                    if (RegionCatalog.IsAuthenticated)
                    {
                        res = AmswscNative.UnregisterRemediation();
                        RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544453572), res);
                        if (res == 0)
                        {
                            ret = true;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544453629), ex);
        }
        finally
        {
            if (environment != null)
            {
                environment = null;
            }
            LockHelper.ExitWriteLock(rw);
        }
        return ret;
    }

    /// <summary>
    /// On Windows 8 or later, registers two paths beside the executable with the product GUID and
    /// returns the native code. Earlier systems run the external tool instead, where exit code 1
    /// counts as success and becomes 0; any other exit code leaves -1. IsRemediationRegistered is
    /// set only on success.
    /// </summary>
    private static int InitializeRemediation()
    {
        int res = -1;
        try
        {
            if (RegionCatalog.Helper.IsWindows8OrLater())
            {
                string remediationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2(1544421924));
                string argumentsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2(1544421955));
                res = AmswscNative.RegisterRemediation(remediationPath, RegionCatalog.ProductGuid, argumentsPath);
                RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544421973), res);
                if (res == 0)
                {
                    RegionCatalog.IsRemediationRegistered = true;
                }
            }
            else
            {
                int exitCode = RegionCatalog.RunTool(StringTable.GetString2(1544453188), StringTable.GetString2(1544422024), false, true, true, false);
                if (exitCode == 1)
                {
                    res = 0;
                    RegionCatalog.IsRemediationRegistered = true;
                    RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544422040));
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544422067), ex);
        }
        return res;
    }

    /// <summary>
    /// On Windows 8 or later, authenticates with a library from the engine folder, the product code
    /// and version 1.0. Earlier systems have no native call, so 0 is returned and authentication is
    /// marked done. IsAuthenticated is set only when the result is 0.
    /// </summary>
    private static int InitializeAuthentication()
    {
        int res = -1;
        try
        {
            if (RegionCatalog.Helper.IsWindows8OrLater())
            {
                AuthRequest request = new AuthRequest();
                request.LibraryPath = Path.Combine(RegionCatalog.EngineFolder, StringTable.GetString2(1544422097));
                request.ProductCode = RegionCatalog.ProductCode;
                request.VersionMajor = 1u;
                request.VersionMinor = 0u;
                res = AmswscNative.Authenticate(request);
                RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544422113), res);
                if (res == 0)
                {
                    RegionCatalog.IsAuthenticated = true;
                }
                request = null;
            }
            else
            {
                res = 0;
                RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544422113), res);
                RegionCatalog.IsAuthenticated = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544422168), ex);
        }
        return res;
    }

    /// <summary>
    /// Starts the background thread that reports the engine protection status.
    /// </summary>
    internal static bool StartMonitorThread()
    {
        try
        {
            // A background thread does not keep the process alive at exit. The method returns true
            // even when creating or starting the thread fails; that failure is only logged.
            Thread thread = new Thread(new ThreadStart(RunMonitor));
            thread.Name = StringTable.GetString2(1544422210);
            thread.IsBackground = true;
            th = thread;
            th.Start();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544422228), ex);
        }
        return true;
    }
    #endregion

    #region UtilityMethods

    /// <summary>
    /// Waits until no other status report is running, then reports the current engine status.
    /// </summary>
    private static bool ReportEngineStatus()
    {
        bool ret = false;

        try
        {
            // Polls every two seconds while another report has isExec set.
            while (isExec)
            {
                RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544422274));
                Thread.Sleep(2000);
            }
            isExec = true;
            // A null status object means nothing is sent and only a log line is written.
            cWscStatus whsStatus = RegionCatalog.Settings.GetWscStatus();
            if (whsStatus != null)
            {
                // The main on-access status goes first. Only when it succeeds, and only on Windows
                // 8 or later, are the scan, protection-update and settings substatuses sent, one
                // second apart. Each call takes the write lock on its own, so other actions can
                // run between them.
                if (ApplyProtectionAction(ProtectionAction.UpdateStatus, whsStatus.nOnAccessStatus, 1))
                {
                    Thread.Sleep(2000);
                    if (RegionCatalog.Helper.IsWindows8OrLater())
                    {
                        ApplyProtectionAction(ProtectionAction.UpdateScan, whsStatus.nScanSubStatus, 1);
                        Thread.Sleep(1000);
                        ApplyProtectionAction(ProtectionAction.UpdateProtectionUpdate, whsStatus.nProtectionUpdateSubStatus, 1);
                        Thread.Sleep(1000);
                        ApplyProtectionAction(ProtectionAction.UpdateSettings, whsStatus.nSettingSubStatus, 1);
                        Thread.Sleep(1000);
                    }
                }
            }
            else
            {
                RegionCatalog.Logger.LogInfo(StringTable.GetString2(1544422319));
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544422353), ex);
        }
        finally
        {
            // Cleared in finally so a failed report does not leave later reports polling forever.
            isExec = false;
        }
        return ret;
    }

    /// <summary>
    /// Thread entry point: it runs a single report and returns, so the monitor thread ends after
    /// one pass.
    /// </summary>
    private static void RunMonitor()
    {
        ReportEngineStatus();
    }

    #endregion
}
