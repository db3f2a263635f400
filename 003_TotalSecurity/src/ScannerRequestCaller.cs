/*
 * Forwards scan, cleaning, real-time-protection, update and WSC commands from this client to a
 * service over a named-pipe channel, returning the service's error code or a local failure code.
 * Each public command method wraps its request in a delegate and hands it, with one of the
 * ResultSlot gates, to SendGatedRequest. That method lets one request per gate run at a time,
 * checks the connection and service state, and turns channel faults into error codes. The Call*
 * methods at the end each open a fresh channel from the shared factory, make one service call and
 * dispose of the channel. WaitAndSendRequest and SendRequest use the same gate lock but also
 * publish a fallback value into the slot, and the first one then blocks until the slot is
 * signalled.
 */
using System;
using TotalSecurityEngine.Base;

public sealed class ScannerRequestCaller
{
    /// <summary>
    /// Created once in the constructor from RegionCatalog.ScanRequestAddress; every Call* method
    /// creates its channel from it. If construction throws, it stays null.
    /// </summary>
    NamedPipeChannelFactory<IScanRequestService> channelFactory = null;
    /// <summary>
    /// Each gate's RequestLock lets only one request through that gate at a time. Several public
    /// methods share a gate, so they reject each other while one of them is in flight.
    /// </summary>
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> quickScanGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> runScanGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> stopScanGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> configGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> logGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> exportGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> importGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> backupGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> restoreGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> refreshGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> repairGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> disableGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> onAccessGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> trailGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> infectedGate;
    public ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> usbGate;

    /// <summary>
    /// Any exception here is logged as info and swallowed, so the object is still returned. Fields
    /// assigned after the line that threw stay null, and the first request through a null gate
    /// throws at its RequestLock access, which sits before the helpers' try blocks.
    /// </summary>
    public ScannerRequestCaller()
    {
        try
        {
            channelFactory = new NamedPipeChannelFactory<IScanRequestService>(RegionCatalog.ScanRequestAddress);

            quickScanGate = new ResultSlot<cEnums.eErrorCodes>(false);
            runScanGate = new ResultSlot<cEnums.eErrorCodes>(false);
            stopScanGate = new ResultSlot<cEnums.eErrorCodes>(false);
            configGate = new ResultSlot<cEnums.eErrorCodes>(false);
            logGate = new ResultSlot<cEnums.eErrorCodes>(false);
            exportGate = new ResultSlot<cEnums.eErrorCodes>(false);
            importGate = new ResultSlot<cEnums.eErrorCodes>(false);
            backupGate = new ResultSlot<cEnums.eErrorCodes>(false);
            restoreGate = new ResultSlot<cEnums.eErrorCodes>(false);
            refreshGate = new ResultSlot<cEnums.eErrorCodes>(false);
            repairGate = new ResultSlot<cEnums.eErrorCodes>(false);
            disableGate = new ResultSlot<cEnums.eErrorCodes>(false);
            onAccessGate = new ResultSlot<cEnums.eErrorCodes>(false);
            trailGate = new ResultSlot<cEnums.eErrorCodes>(false);
            infectedGate = new ResultSlot<cEnums.eErrorCodes>(false);
            usbGate = new ResultSlot<cEnums.eErrorCodes>(false);
        }
        catch (Exception)
        {
            RegionCatalog.Logger.LogInfo("cScannerRequestCaller:{0}:", "Null Val Caught");
        }

    }

    /// <summary>
    /// Sends a request and then blocks until another thread signals the slot's completion, so the
    /// actual output travels through waitEvent rather than the return value. The return is only the
    /// send status or a local failure code.
    /// </summary>
    public cEnums.eErrorCodes WaitAndSendRequest<Tinput, Toutput>(Tinput input, ref ResultSlot<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        // A zero timeout means a second caller on the same slot is not queued: it gets
        // REQUEST_ALREADY_IN_PROCESS at once while the first request, including its wait below,
        // still holds the lock.
        if (!waitEvent.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            // Resets before sending so that a signal left over from an earlier request cannot
            // release the WaitOne below.
            waitEvent.Reset();

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- started");

            // Both the connection check and the service check must pass before clientRequestFn
            // runs. Either failure returns CLIENT_SERVICE_BUSY, not a "not running" code.
            if (AppGlobals.IsClientConnected(false))
            {
                if (AppHost.IsServiceRunning(RegionCatalog.ServiceName))
                    eReturn = clientRequestFn(input);
                else
                {
                    RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                    // Publishes outputParam as the slot's result so anything reading the slot
                    // still gets a value when no request was sent.
                    waitEvent.SetResult(outputParam);
                    return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
                }
            }
            else
            {
                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                waitEvent.SetResult(outputParam);
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- End");

            // The send failed, so no completion is expected. The fallback output is published and
            // the service's code is returned instead of waiting forever.
            if (eReturn != TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS)
            {
                RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Failed");

                waitEvent.SetResult(outputParam);
                return eReturn;
            }

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- running");

            // Waits with no timeout while still holding the write lock. If the service never
            // signals, this thread and every later caller on the same slot stay blocked or
            // rejected. After the signal the method returns SUCCESS.
            waitEvent.Signal.WaitOne();
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallGetResponseBaseFn:Window Service Communication not running:", cEx);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            // Runs on the early returns as well, so every exit from the try hands the lock back.
            EnumIterators.ReleaseWriteLockIfHeld(waitEvent.RequestLock);

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Exiting:");
        }
        return eReturn;
    }

    /// <summary>
    /// Same gate and error mapping as WaitAndSendRequest, but it returns as soon as clientRequestFn
    /// does. It does not reset the slot, wait for a signal or check whether the service is running.
    /// </summary>
    public cEnums.eErrorCodes SendRequest<Tinput, Toutput>(Tinput input, ref ResultSlot<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!waitEvent.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            if (AppGlobals.IsClientConnected(false))
                eReturn = clientRequestFn(input);
            else
            {
                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                waitEvent.SetResult(outputParam);
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallBaseFn:Window Service Communication not running:", cEx);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(waitEvent.RequestLock);
        }
        return eReturn;
    }

    /// <summary>
    /// The common path for every public command below. It rejects overlapping use of requestGate,
    /// runs the pre-checks, calls clientRequestFn and retries once on a faulted channel.
    /// </summary>
    public cEnums.eErrorCodes SendGatedRequest(ref ResultSlot<TotalSecurityEngine.Base.cEnums.eErrorCodes> requestGate, Func<TotalSecurityEngine.Base.cEnums.eErrorCodes> clientRequestFn, bool isPing)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        // For example, StopScan and PauseCleaning both pass configGate. If StopScan's request is
        // still running, PauseCleaning returns REQUEST_ALREADY_IN_PROCESS without contacting the
        // service.
        if (!requestGate.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            // Only ping-style requests (isPing true) also require AppGlobals.IsClientConnected;
            // IsServiceRunning below passes false and skips this check.
            if (isPing)
            {
                if (!AppGlobals.IsClientConnected(false))
                {
                    RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                    return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
                }
            }

            // Applies to every request, so a stopped local service yields CLIENT_SERVICE_BUSY
            // before any channel is opened.
            if (!AppHost.IsServiceRunning(RegionCatalog.ServiceName))
            {
                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }
            eReturn = clientRequestFn();
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            try
            {
               System.Threading.Thread.Sleep(1000); 
               // Only a second CommunicationObjectFaultedException is caught below. Any other
               // exception from this retry is not handled by the sibling catch (Exception) block,
               // so it leaves the method after the finally releases the lock.
               eReturn = clientRequestFn();
               RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:retry", cEx.Message);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
            // Two faults in a row are reported as CLIENT_SERVICE_NOT_RUNNING.
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:", cEx.Message);
            }              
        }
        catch (Exception ex)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- error:", ex.Message);
        }
        finally
        {
            // Releases the gate on every path, including the early returns and an exception
            // escaping from the retry.
            EnumIterators.ReleaseWriteLockIfHeld(requestGate.RequestLock);
        }
        return eReturn;
    }

    #region GetResponse client V2 requests

    /// <summary>
    /// eReturn starts as NONE, so if SendGatedRequest throws (for instance on a null gate or a
    /// non-fault error during the retry), the caller gets NONE after the error is logged.
    /// </summary>
    public cEnums.eErrorCodes RunQuickScan(cEnums.eScanCategory scanType)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref quickScanGate, delegate { return CallQuickScanRun(scanType); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerRequestCaller - QuickScanRunRequest- error:", ex);
        }
        return eReturn;
    }

    /// <summary>
    /// Pause and resume go through runScanGate and stopScanGate, which no other shown method uses.
    /// They neither block nor are blocked by a running RunQuickScan, and having no try/catch, they
    /// let any exception from SendGatedRequest reach the caller.
    /// </summary>
    public cEnums.eErrorCodes PauseScan()
    {
        return SendGatedRequest(ref runScanGate, delegate { return CallQuickScanPause(); }, true);
    }

    public cEnums.eErrorCodes ResumeScan()
    {
        return SendGatedRequest(ref stopScanGate, delegate { return CallQuickScanResume(); }, true);
    }

    /// <summary>
    /// Goes through configGate, shared with StopCleaning, ResumeCleaning, PauseCleaning,
    /// StopUsbScan, ExecuteWscCommand and ExecuteWscTimerCommand; only one of these seven can be in
    /// flight at once.
    /// </summary>
    public cEnums.eErrorCodes StopScan()
    {
        return SendGatedRequest(ref configGate, delegate { return CallQuickScanStop(); }, true);
    }

    /// <summary>
    /// Start and stop use repairGate and disableGate respectively, so a start and a stop can be
    /// sent concurrently.
    /// </summary>
    public cEnums.eErrorCodes StartRealTimeProtection()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        eReturn = SendGatedRequest(ref repairGate, delegate { return CallStartRealTimeProtection(); }, true);
        return eReturn;
    }

    public cEnums.eErrorCodes StopRealTimeProtection()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        eReturn = SendGatedRequest(ref disableGate, delegate { return CallStopRealTimeProtection(); }, true);
        return eReturn;
    }

    /// <summary>
    /// Passes isPing false, so the client-connection check is skipped, but the local service must
    /// still be running or CLIENT_SERVICE_BUSY is returned without asking the service.
    /// </summary>
    public cEnums.eErrorCodes IsServiceRunning()
    {
        return SendGatedRequest(ref refreshGate, delegate { return CallIsServiceRunning(); }, false);
    }

    /// <summary>
    /// Same NONE-on-exception behaviour as RunQuickScan, through its own infectedGate.
    /// </summary>
    public cEnums.eErrorCodes RemoveInfectedFiles()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref infectedGate, delegate { return CallRemoveInfectedFiles(); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerRequestCaller - RemoveInfectedFiles- error:", ex);
        }
        return eReturn;
    }

    /// <summary>
    /// Shares quickScanGate with RunQuickScan, so reloading exclusions is rejected while a
    /// quick-scan request is being sent and vice versa.
    /// </summary>
    public cEnums.eErrorCodes ReloadExcludeFiles()
    {
        return SendGatedRequest(ref quickScanGate, delegate { return CallReloadExcludeFiles(); }, true);
    }

    public cEnums.eErrorCodes StopCleaning()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemStop(); }, true);
    }

    public cEnums.eErrorCodes ResumeCleaning()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemResume(); }, true);
    }

    public cEnums.eErrorCodes PauseCleaning()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemPause(); }, true);
    }

    /// <summary>
    /// The list is captured by the delegate and forwarded unchanged. onAccessGate is shared with
    /// ScanStartupItems, so the two exclude each other.
    /// </summary>
    public cEnums.eErrorCodes RemoveOnAccessInfectedFiles(System.Collections.Generic.List<TotalSecurityEngine.Data.cOnAccessInfectedItemData> Items)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref onAccessGate, delegate (){ return CallRemoveOnAccessInfectedFiles(Items); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerRequestCaller - RemoveOnAccessInfectedFiles- error:", ex);
        }
        return eReturn;
    }

    /// <summary>
    /// Shares trailGate with UpdateTrailStatus.
    /// </summary>
    public cEnums.eErrorCodes UpdateDatabase()
    {
        return SendGatedRequest(ref trailGate, delegate () { return CallDatabaseUpdate(); }, true);
    }

    /// <summary>
    /// On an exception this logs only the message at info level and returns NONE.
    /// </summary>
    public cEnums.eErrorCodes ScanStartupItems(System.Collections.Generic.List<TotalSecurityEngine.Base.StartupManager.cStartupItem> Items)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref onAccessGate, delegate () { return CallScanStartupItems(Items); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("cScannerRequestCaller - ScanStartupItems- error:", ex.Message);
        }
        return eReturn;
    }

    /// <summary>
    /// bAll is forwarded unchanged to the service; failures return NONE after logging.
    /// </summary>
    public cEnums.eErrorCodes UpdateTrailStatus(bool bAll)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref trailGate, delegate () { return CallUpdateTrailStatus(bAll); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("cScannerRequestCaller - UpdateTrailStatus- error:", ex.Message);
        }
        return eReturn;
    }

    /// <summary>
    /// sDrive is passed through as given. The scan uses usbGate, while StopUsbScan uses configGate,
    /// so a stop is not rejected because of a pending start request.
    /// </summary>
    public cEnums.eErrorCodes RunUsbScan(string sDrive)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref usbGate, delegate () { return CallUsbScanRun(sDrive); }, true);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerRequestCaller - USbScanRunRequest- error:", ex);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes StopUsbScan()
    {
        return SendGatedRequest(ref configGate, delegate () { return CallUsbScanStop(); }, true);
    }

    public cEnums.eErrorCodes ExecuteWscCommand()
    {
        return SendGatedRequest(ref configGate, delegate () { return CallExecuteWSCCommand(); }, true);
    }

    /// <summary>
    /// iToken is forwarded unchanged to the service.
    /// </summary>
    public cEnums.eErrorCodes ExecuteWscTimerCommand(int iToken)
    {
        return SendGatedRequest(ref configGate, delegate () { return CallExecuteWSCTimerCommand(iToken); }, true);
    }
    #endregion
    #region GetResponse server V2 request

    /// <summary>
    /// Every Call* method follows this pattern: create a new channel per request, call one service
    /// operation and return its code. Exceptions, including CommunicationObjectFaultedException,
    /// propagate to SendGatedRequest.
    /// </summary>
    cEnums.eErrorCodes CallQuickScanRun(cEnums.eScanCategory scanType)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        // If the channel does not implement IDisposable, the as cast yields null and the using
        // block disposes of nothing. Otherwise the channel is disposed of after the call returns
        // or throws.
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanRunRequest(scanType);
        }
    }

    cEnums.eErrorCodes CallQuickScanPause()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanPauseRequest();
        }
    }

    cEnums.eErrorCodes CallQuickScanResume()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanResumeRequest();
        }
    }

    cEnums.eErrorCodes CallQuickScanStop()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanStopRequest();
        }
    }

    cEnums.eErrorCodes CallStartRealTimeProtection()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.StartRealTimeProtection();
        }
    }

    cEnums.eErrorCodes CallStopRealTimeProtection()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.StopRealTimeProtection();
        }
    }

    cEnums.eErrorCodes CallIsServiceRunning()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.IsServiceRunning();
        }
    }

    cEnums.eErrorCodes CallRemoveInfectedFiles()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.RemoveInfectedFiles();
        }
    }

    cEnums.eErrorCodes CallReloadExcludeFiles()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ReloadExcludeFiles();
        }
    }

    cEnums.eErrorCodes CallCleanItemStop()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemStopRequest();
        }
    }

    cEnums.eErrorCodes CallCleanItemResume()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemResumeRequest();
        }
    }

    cEnums.eErrorCodes CallCleanItemPause()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemPauseRequest();
        }
    }

    cEnums.eErrorCodes CallDatabaseUpdate()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.DatabaseUpdateRequest();
        }
    }

    cEnums.eErrorCodes CallRemoveOnAccessInfectedFiles(System.Collections.Generic.List<TotalSecurityEngine.Data.cOnAccessInfectedItemData> Items)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.RemoveOnAccessInfectedFiles(Items);
        }
    }

    /// <summary>
    /// Forwards to the service operation ScanStartuItems with the list unchanged.
    /// </summary>
    cEnums.eErrorCodes CallScanStartupItems(System.Collections.Generic.List<TotalSecurityEngine.Base.StartupManager.cStartupItem> Items)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ScanStartuItems(Items);
        }
    }

    cEnums.eErrorCodes CallUpdateTrailStatus(bool bAll)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.UpdateTrailStatus(bAll);
        }
    }

    /// <summary>
    /// Calls USbScanRunRequest with the drive string exactly as RunUsbScan received it.
    /// </summary>
    cEnums.eErrorCodes CallUsbScanRun(string sDrive)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.USbScanRunRequest(sDrive);
        }
    }

    cEnums.eErrorCodes CallUsbScanStop()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.USBScanStopRequest();
        }
    }

    cEnums.eErrorCodes CallExecuteWSCCommand()
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ExecuteWSCCommand();
        }
    }

    /// <summary>
    /// Same per-call channel pattern; the token reaches the service operation unchanged.
    /// </summary>
    cEnums.eErrorCodes CallExecuteWSCTimerCommand(int iToken)
    {
        IScanRequestService oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ExecuteWSCTimerCommand(iToken);
        }
    }

    #endregion
}
