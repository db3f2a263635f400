/*
 * Drives the product's registration and status reporting with the Windows security centre through
 * one serialized command dispatcher. ExecuteCommand takes a static write lock and sends each
 * ElamCommand to SavApiClient on Windows 8 or later, or to an external tool run through
 * RegionCatalog.RunTool on older systems. Authentication and registration set
 * RegionCatalog.IsAuthenticated and IsRemediationRegistered, and the status, uninstall and
 * unregister commands do nothing unless those flags are already set, so AUTHENTICATE and REGISTER
 * must run first. StartUpdateAllStatus sends the stored status snapshot from settings on a
 * background thread: the on-access status first, then, on newer systems, three substatuses one
 * after another.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.VisualBasic;
using System.Data;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.IO.Compression;
using System.ServiceProcess;
using System.ServiceModel;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.ServiceModel.Description;
using System.Web.Configuration;
using System.Windows.Forms.VisualStyles;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SQLite;
using TotalSecurityEngine.Engine;
using System.ServiceModel.Web;

public sealed partial class ElamCommands
{
    //UpdateStatusAllThread
    private static ThreadStart UpdateAllStatus_ThreadThreadStart;
    /// <summary>
    /// Holds the most recently started status thread; each StartUpdateAllStatus call overwrites it.
    /// </summary>
    private static Thread UpdateALLStatus_ThreadObj = null;
    /// <summary>
    /// Shared by every ExecuteCommand call, which takes it in write mode, so only one command
    /// reaches the platform or the tool at a time, even when the status thread and other callers
    /// overlap.
    /// </summary>
    private static ReaderWriterLockSlim LOCK_ELAMCommand = new ReaderWriterLockSlim();
    /// <summary>
    /// Set while UpdateAllStatus is sending a snapshot; a later run polls it every two seconds and
    /// starts only after the running one clears it in its finally block.
    /// </summary>
    private static bool m_bUpdateAllStatus_AlreadyRunning = false;
    #region Execute ELAM Commands
    /// <summary>
    /// Returns true only when the chosen call reports 0. nStatus is cast to whichever status or
    /// substatus enum the command needs, and DBStatus matters only to UPDATE_UB_STATUS. A command
    /// with no case here, a failed precondition or a caught exception all return false.
    /// </summary>
    internal static bool ExecuteCommand(ElamCommand eCmdID, int nStatus, int DBStatus)
    {
        bool bResult = false;
        int nRetVal = -1;
        ScanUtils okCommand = new ScanUtils();

        try
        {
            // Taken inside the try so the finally releases it, and an exception from a platform
            // call cannot leave the lock held and block every later command.
            LOCK_ELAMCommand.EnterWriteLock();
            switch (eCmdID)
            {
                case ElamCommand.AUTHENTICATE:
                    {
                        if (nAuthenticateELAM() == 0)
                        {
                            bResult = true;
                        }
                        break;
                    }
                case ElamCommand.REGISTER:
                    {
                        if (nRegisterELam() == 0)
                        {
                            bResult = true;
                        }
                        break;
                    }
                case ElamCommand.UPDATE_UB_STATUS:
                    {
                        // Status reporting needs both authentication and registration; if either
                        // flag is false the case is skipped and false is returned.
                        if (RegionCatalog.IsAuthenticated == true && RegionCatalog.IsRemediationRegistered == true)
                        {
                            if (RegionCatalog.Helper.IsWindows8OrLater() == true)
                            {
                                // The caller's DBStatus is replaced on this path: 1 when
                                // GetLicenseStatus is true, otherwise 0, and a trial user always
                                // sends 0. Example: a licensed trial user gets 1, then 0.
                                DBStatus = RegionCatalog.GetLicenseStatus() ? 1 : 0;
                                if (RegionCatalog.IsTrialUser() == true)
                                {
                                    DBStatus = 0;
                                }
                                nRetVal = SavApiClient.UpdateStatus((SavApiClient.ElamStatusType)nStatus, DBStatus);
                                RegionCatalog.Logger.LogInfo("Execute Elam Command : UPDATESTATUS | Status : {0} Result : {1} DBStatus : {2}", nStatus, nRetVal, DBStatus);
                                if (nRetVal == 0)
                                {
                                    bResult = true;
                                }
                            }
                            else
                            {
                                // Older systems report through the tool with a command-line
                                // switch. bResult is not set on this branch, so ExecuteCommand
                                // returns false here whatever the tool returns, and
                                // UpdateAllStatus stops after this step on these systems.
                                string sCommand = string.Empty;
                                if (nStatus == (int)SavApiClient.ElamStatusType.lsENABLED)
                                {
                                    sCommand = "/enable";
                                }
                                else if (nStatus == (int)SavApiClient.ElamStatusType.lsDISABLED)
                                {
                                    sCommand = "/disable";
                                }
                                else
                                {
                                    // Any status other than enabled or disabled, including a value
                                    // outside the enum, becomes /expired.
                                    sCommand = "/expired";
                                }
                                int result = RegionCatalog.RunTool("dorlevo.exe", sCommand,
                                false, true, true, false);
                                RegionCatalog.Logger.LogInfo("{0} on access WSC | Return Val {1}", sCommand, result);
                            }
                        }
                        break;
                    }
                case ElamCommand.UPDATE_SETTINGS_SUBSTATUS:
                    {
                        if (RegionCatalog.IsAuthenticated == true && RegionCatalog.IsRemediationRegistered == true)
                        {
                            // nStatus is cast straight to ElamSubStatus, so the caller must pass a
                            // value that matches a member of that enum.
                            nRetVal = SavApiClient.UpdateSettingsSubstatus((SavApiClient.ElamSubStatus)nStatus);
                            RegionCatalog.Logger.LogInfo("Execute Elam Command : UPDATE_SETTINGS_SUBSTATUS | Status : {0} | Result : {1}", nStatus, nRetVal);
                            if (nRetVal == 0)
                            {
                                bResult = true;
                            }
                        }
                        break;
                    }
                case ElamCommand.UPDATE_PROTECTION_UPDATE_SUBSTATUS:
                    {
                        if (RegionCatalog.IsAuthenticated == true && RegionCatalog.IsRemediationRegistered == true)
                        {
                            nRetVal = SavApiClient.UpdateProtectionUpdateSubstatus((SavApiClient.ElamSubStatus)nStatus);
                            RegionCatalog.Logger.LogInfo("Execute Elam Command : UPDATE_PROTECTION_UPDATE_SUBSTATUS | Status : {0} | Result : {1}", nStatus, nRetVal);
                            if (nRetVal == 0)
                            {
                                bResult = true;
                            }
                        }
                        break;
                    }
                case ElamCommand.UPDATE_SCAN_SUBSTATUS:
                    {
                        if (RegionCatalog.IsAuthenticated == true && RegionCatalog.IsRemediationRegistered == true)
                        {
                            nRetVal = SavApiClient.UpdateScanSubstatus((SavApiClient.ElamSubStatus)nStatus);
                            RegionCatalog.Logger.LogInfo("Execute Elam Command : UPDATE_SCAN_SUBSTATUS | Status : {0} | Result : {1}", nStatus, nRetVal);
                            if (nRetVal == 0)
                            {
                                bResult = true;
                            }
                        }
                        break;
                    }
                case ElamCommand.UNINSTALL:
                    {
                        // Preparing an uninstall only needs authentication; registration is not
                        // checked here.
                        if (RegionCatalog.IsAuthenticated == true)
                        {
                            nRetVal = SavApiClient.PrepareUninstall();
                            RegionCatalog.Logger.LogInfo("Execute Elam Command : prepare_uninstall | Result : {0}", nRetVal);
                            if (nRetVal == 0)
                            {
                                bResult = true;
                            }
                        }
                        break;
                    }
                case ElamCommand.UNREGISTER:
                    {
                        // As with UNINSTALL, only authentication is required before unregistering.
                        if (RegionCatalog.IsAuthenticated == true)
                        {
                            nRetVal = SavApiClient.UnregisterRemediation();
                            RegionCatalog.Logger.LogInfo("Execute Elam Command : UNREGISTER | Result : {0}", nRetVal);
                            if (nRetVal == 0)
                            {
                                bResult = true;
                            }
                        }
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            // bResult is only set as the last step of a case, so when an exception is caught the
            // method returns false.
            RegionCatalog.Logger.LogError("ELAM_Commands|Execute_ELAM_Command", ex);
        }
        finally
        {
            if (okCommand != null)
            {
                okCommand = null;
            }
            // Runs on every exit path, including after a caught exception, so the next command can
            // take the lock.
            EnumIterators.ReleaseWriteLockIfHeld(LOCK_ELAMCommand);
        }
        return bResult;
    }
    #endregion ELAM Commands

    /// <summary>
    /// Registers with the security centre and sets RegionCatalog.IsRemediationRegistered on success. Returns 0
    /// on success and -1 otherwise, including when an exception is thrown.
    /// </summary>
    private static int nRegisterELam()
    {
        // Stays -1 unless a success path below sets it to 0.
        int nRetVal = -1;
        try
        {
            // Windows 8 or later registers through SavApiClient; older systems go through the
            // tool.
            if (RegionCatalog.Helper.IsWindows8OrLater() == true)
            {
                /*Execute ELAM API register command for Win8 or above*/
                String ELAMServicePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "norlato.exe");
                // Both paths are resolved against the application's base directory, so
                // registration does not depend on the process's working directory.
                String ELAMServiceDriverPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "savapi\\elam_ppl");

                nRetVal = SavApiClient.RegisterRemediation(ELAMServicePath, RegionCatalog.ProductGuid, ELAMServiceDriverPath);
                RegionCatalog.Logger.LogInfo("Execute Elam Command : REGISTER | Status : {0}", nRetVal);
                if (nRetVal == 0)
                {
                    RegionCatalog.IsRemediationRegistered = true;
                }
            }
            else
            {
                /*Execute WSCTOOL register wsc command for win7 and below*/
                int ret = RegionCatalog.RunTool("dorlevo.exe", "/register",
                false, true, true, false);
                // The tool signals success with 1, which is translated into the 0 success code the
                // rest of this class expects; any other value leaves -1 and the registered flag
                // unchanged.
                if (ret == 1)
                {
                    nRetVal = 0;
                    RegionCatalog.IsRemediationRegistered = true;
                    RegionCatalog.Logger.LogInfo("registered WSC");
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ELAM_Commands|nRegisterELam", ex);
        }
        return nRetVal;
    }

    /// <summary>
    /// Authenticates with the protection platform and sets RegionCatalog.IsAuthenticated on success.
    /// Returns 0 on success and -1 on failure or exception.
    /// </summary>
    private static int nAuthenticateELAM()
    {
        int nRetVal = -1;
        SavApiClient.AuthRequest authToken;
        try
        {
            /*Execute ELAM authentication only for Win8 or above*/
            if (RegionCatalog.Helper.IsWindows8OrLater() == true)
            {
                authToken = new SavApiClient.AuthRequest();
                // The key file is looked up in RegionCatalog.EngineFolder, and the product code
                // serves as the application key.
                authToken.pBufAuthTokenFile = System.IO.Path.Combine(RegionCatalog.EngineFolder, "HBEDV.KEY");
                authToken.pBufApplicationKey = RegionCatalog.ProductCode;
                // The masks keep each value within one byte: 1 & 0xff is 1 and 0 & 0xff is 0.
                authToken.ucType = 1 & 0xff;
                authToken.ucReserved2 = 0 & 0xff;

                nRetVal = SavApiClient.Authenticate(authToken);
                RegionCatalog.Logger.LogInfo("Execute Elam Command : Authenticate | Status : {0}", nRetVal);
                if (nRetVal == 0)
                {
                    RegionCatalog.IsAuthenticated = true;
                }
                // Only drops the local reference; the request object is not used after the call.
                authToken = null;


            }
            /*for win xp this service will not be installed hence
             * the below condition will be executed by default
             * and the ref to wsctool will be placed and will start
             * displaying in action centre*/
            else
            {
                // Older systems skip the platform call entirely: success is reported and the flag
                // set unconditionally, so the status commands can go on to the tool path.
                nRetVal = 0;
                RegionCatalog.Logger.LogInfo("Execute Elam Command : Authenticate | Status : {0}", nRetVal);
                RegionCatalog.IsAuthenticated = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ELAM_Commands|nAuthenticateELAM", ex);
        }
        return nRetVal;
    }

    /*Calls UpdateAllStatus in a separate thread*/
    internal static bool StartUpdateAllStatus()
    {
        try
        {
            // The delegate is created once and reused for every thread started afterwards.
            if (UpdateAllStatus_ThreadThreadStart == null)
            {
                UpdateAllStatus_ThreadThreadStart = new ThreadStart(UpdateAllStatus_Thread);
            }

            // A new thread is created on each call, so two calls can start two runs;
            // UpdateAllStatus waits on its busy flag in that case. As a background thread it does
            // not keep the process alive on exit.
            Thread nThreadObj = new Thread(UpdateAllStatus_ThreadThreadStart);
            nThreadObj.Name = "UpdateALLStatus";
            nThreadObj.IsBackground = true;
            UpdateALLStatus_ThreadObj = nThreadObj;
            UpdateALLStatus_ThreadObj.Start();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ELAM_Commands|UpdateAllStatusThread", ex);
        }
        // Returns true even when creating or starting the thread failed; such errors are only
        // logged.
        return true;
    }

    /*Updates All Status like On access status,Settings sub status
 * scan sub status, protection update sub status*/
    private static bool UpdateAllStatus()
    {
        bool Result = false;
        try
        {
            // Polls every two seconds, with no timeout, until the run holding the flag finishes.
            while (m_bUpdateAllStatus_AlreadyRunning == true)
            {
                RegionCatalog.Logger.LogInfo("UpdateALLStatus task already running");
                System.Threading.Thread.Sleep(2000);

            }
            m_bUpdateAllStatus_AlreadyRunning = true;
            // A null snapshot is only logged and nothing is sent.
            cWscStatus objWscStatus = RegionCatalog.Settings.GetWSCStatusXML();
            if (objWscStatus != null)
            {
                // The on-access status goes first with DBStatus 1; on Windows 8 or later
                // ExecuteCommand replaces that 1 with the license-derived value. The substatuses
                // are sent only if this call succeeded.
                if (ExecuteCommand(ElamCommand.UPDATE_UB_STATUS,
                objWscStatus.nOnAccessStatus, 1))
                {
                    System.Threading.Thread.Sleep(2000);

                    // Substatuses are sent only on newer systems, in the order scan, protection
                    // update, settings, with a one-second pause after each. Their results are
                    // ignored, so one failure does not stop the next.
                    if (RegionCatalog.Helper.IsWindows8OrLater() == true)
                    {
                        ExecuteCommand(ElamCommand.UPDATE_SCAN_SUBSTATUS,
                        objWscStatus.nScanSubStatus, 1);

                        System.Threading.Thread.Sleep(1000);
                        ExecuteCommand(ElamCommand.UPDATE_PROTECTION_UPDATE_SUBSTATUS,
                        objWscStatus.nProtectionUpdateSubStatus, 1);

                        System.Threading.Thread.Sleep(1000);
                        ExecuteCommand(ElamCommand.UPDATE_SETTINGS_SUBSTATUS,
                        objWscStatus.nSettingSubStatus, 1);

                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            else
            {
                RegionCatalog.Logger.LogInfo("UpdateALLStatus oALLStatus NULL");
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ELAM_Commands|UpdateALLStatus", ex);
        }
        finally
        {
            // Cleared in finally so an exception does not leave waiting runs polling forever.
            m_bUpdateAllStatus_AlreadyRunning = false;
        }
        return Result;
    }
    private static void UpdateAllStatus_Thread()
    {

        // Wraps UpdateAllStatus to match the void ThreadStart signature; its bool result is
        // discarded.
        UpdateAllStatus();

    }
}
