using System;
using TotalSecurityEngine.Base;

public sealed class ScannerRequestCaller
{
    NamedPipeChannelFactory<IScannerRequest> channelFactory = null;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> quickScanGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> runScanGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> stopScanGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> configGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> logGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> exportGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> importGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> backupGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> restoreGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> refreshGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> repairGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> disableGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> onAccessGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> trailGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> infectedGate;
    public RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> usbGate;

    public ScannerRequestCaller()
    {
        try
        {
            channelFactory = new NamedPipeChannelFactory<IScannerRequest>(AppHost.cwt);

            quickScanGate = new RequestGate<cEnums.eErrorCodes>(false);
            runScanGate = new RequestGate<cEnums.eErrorCodes>(false);
            stopScanGate = new RequestGate<cEnums.eErrorCodes>(false);
            configGate = new RequestGate<cEnums.eErrorCodes>(false);
            logGate = new RequestGate<cEnums.eErrorCodes>(false);
            exportGate = new RequestGate<cEnums.eErrorCodes>(false);
            importGate = new RequestGate<cEnums.eErrorCodes>(false);
            backupGate = new RequestGate<cEnums.eErrorCodes>(false);
            restoreGate = new RequestGate<cEnums.eErrorCodes>(false);
            refreshGate = new RequestGate<cEnums.eErrorCodes>(false);
            repairGate = new RequestGate<cEnums.eErrorCodes>(false);
            disableGate = new RequestGate<cEnums.eErrorCodes>(false);
            onAccessGate = new RequestGate<cEnums.eErrorCodes>(false);
            trailGate = new RequestGate<cEnums.eErrorCodes>(false);
            infectedGate = new RequestGate<cEnums.eErrorCodes>(false);
            usbGate = new RequestGate<cEnums.eErrorCodes>(false);
        }
        catch (Exception)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller:{0}:", "Null Val Caught");
        }

    }

    public cEnums.eErrorCodes WaitAndSendRequest<Tinput, Toutput>(Tinput input, ref RequestGate<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!waitEvent.eqh.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            waitEvent.eqk();

            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- started");

            if (AppHost.cxj(false))
            {
                if (AppHost.cxq(AppHost.cwl))
                    eReturn = clientRequestFn(input);
                else
                {
                    AppHost.ErrorLogger.bbh("Error - Client service not able to start - returning!!");
                    waitEvent.eqk(outputParam);
                    return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
                }
            }
            else
            {
                AppHost.ErrorLogger.bbh("Error - Client service not able to start - returning!!");
                waitEvent.eqk(outputParam);
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }

            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- End");

            if (eReturn != TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS)
            {
                AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- Failed");

                waitEvent.eqk(outputParam);
                return eReturn;
            }

            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- running");

            waitEvent.eqi.WaitOne();
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            AppHost.ErrorLogger.bbh("CallGetResponseBaseFn:Window Service Communication not running:", cEx);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            LockHelper.dcr(waitEvent.eqh);

            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- Exiting:");
        }
        return eReturn;
    }

    public cEnums.eErrorCodes SendRequest<Tinput, Toutput>(Tinput input, ref RequestGate<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!waitEvent.eqh.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            if (AppHost.cxj(false))
                eReturn = clientRequestFn(input);
            else
            {
                AppHost.ErrorLogger.bbh("Error - Client service not able to start - returning!!");
                waitEvent.eqk(outputParam);
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            AppHost.ErrorLogger.bbh("CallBaseFn:Window Service Communication not running:", cEx);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            LockHelper.dcr(waitEvent.eqh);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes SendGatedRequest(ref RequestGate<TotalSecurityEngine.Base.cEnums.eErrorCodes> requestGate, Func<TotalSecurityEngine.Base.cEnums.eErrorCodes> clientRequestFn, bool isPing)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!requestGate.eqh.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            if (isPing)
            {
                if (!AppHost.cxj(false))
                {
                    AppHost.ErrorLogger.bbh("Error - Client service not able to start - returning!!");
                    return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
                }
            }

            if (!AppHost.cxr(AppHost.cwl))
            {
                AppHost.ErrorLogger.bbh("Error - Client service not able to start - returning!!");
                return (eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_BUSY);
            }
            eReturn = clientRequestFn();
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException cEx)
        {
            try
            {
               System.Threading.Thread.Sleep(1000); 
               eReturn = clientRequestFn();
               AppHost.ErrorLogger.bbh("CallBaseFnNoInputParam: Window Service Communication not running:retry", cEx.Message);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            AppHost.ErrorLogger.bbh("CallBaseFnNoInputParam: Window Service Communication not running:", cEx.Message);
            }              
        }
        catch (Exception ex)
        {
            eReturn = TotalSecurityEngine.Base.cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
            AppHost.ErrorLogger.bbh("waitEvent.Reset - clientRequestFn- error:", ex.Message);
        }
        finally
        {
            LockHelper.dcr(requestGate.eqh);
        }
        return eReturn;
    }

    #region GetResponse client V2 requests

    public cEnums.eErrorCodes RunQuickScan(cEnums.eScanCategory scanType)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref quickScanGate, delegate { return CallQuickScanRun(scanType); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - QuickScanRunRequest- error:", ex);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes RunFullScan()
    {
        return SendGatedRequest(ref runScanGate, delegate { return CallQuickScanPause(); }, true);
    }

    public cEnums.eErrorCodes StopScan()
    {
        return SendGatedRequest(ref stopScanGate, delegate { return CallQuickScanResume(); }, true);
    }

    public cEnums.eErrorCodes CheckScanStatus()
    {
        return SendGatedRequest(ref configGate, delegate { return CallQuickScanStop(); }, true);
    }

    public cEnums.eErrorCodes RequestRepair()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        eReturn = SendGatedRequest(ref repairGate, delegate { return CallStartRealTimeProtection(); }, true);
        return eReturn;
    }

    public cEnums.eErrorCodes DisableProtection()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        eReturn = SendGatedRequest(ref disableGate, delegate { return CallStopRealTimeProtection(); }, true);
        return eReturn;
    }

    public cEnums.eErrorCodes RefreshDefinitions()
    {
        return SendGatedRequest(ref refreshGate, delegate { return CallIsServiceRunning(); }, false);
    }

    public cEnums.eErrorCodes RemoveInfectedFiles()
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref infectedGate, delegate { return CallRemoveInfectedFiles(); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - RemoveInfectedFiles- error:", ex);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes ResetScanState()
    {
        return SendGatedRequest(ref quickScanGate, delegate { return CallReloadExcludeFiles(); }, true);
    }

    public cEnums.eErrorCodes PauseScan()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemStop(); }, true);
    }

    public cEnums.eErrorCodes ResumeScan()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemResume(); }, true);
    }

    public cEnums.eErrorCodes CancelScan()
    {
        return SendGatedRequest(ref configGate, delegate { return CallCleanItemPause(); }, true);
    }

    public cEnums.eErrorCodes RemoveOnAccessInfectedFiles(System.Collections.Generic.List<TotalSecurityEngine.Data.cOnAccessInfectedItemData> Items)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref onAccessGate, delegate (){ return CallRemoveOnAccessInfectedFiles(Items); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - RemoveOnAccessInfectedFiles- error:", ex);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes ClearScanHistory()
    {
        return SendGatedRequest(ref trailGate, delegate () { return CallDatabaseUpdate(); }, true);
    }

    public cEnums.eErrorCodes RemoveOnAccessInfectedFiles(System.Collections.Generic.List<TotalSecurityEngine.Base.StartupManager.cStartupItem> Items)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref onAccessGate, delegate () { return CallRemoveStartupItems(Items); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - RemoveOnAccessInfectedFiles- error:", ex.Message);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes UpdateTrailStatus(bool bAll)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref trailGate, delegate () { return CallUpdateTrailStatus(bAll); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - UpdateTrailStatus- error:", ex.Message);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes RunUsbScan(string sDrive)
    {
        cEnums.eErrorCodes eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = SendGatedRequest(ref usbGate, delegate () { return CallUsbScanRun(sDrive); }, true);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScannerRequestCaller - USbScanRunRequest- error:", ex);
        }
        return eReturn;
    }

    public cEnums.eErrorCodes GetScanLog()
    {
        return SendGatedRequest(ref configGate, delegate () { return CallGetScanLog(); }, true);
    }

    public cEnums.eErrorCodes GetScanReport()
    {
        return SendGatedRequest(ref configGate, delegate () { return CallExecuteWSCCommand(); }, true);
    }

    public cEnums.eErrorCodes RunScanByCode(int iToken)
    {
        return SendGatedRequest(ref configGate, delegate () { return CallExecuteWSCTimerCommand(iToken); }, true);
    }
    #endregion
    #region GetResponse server V2 request

    cEnums.eErrorCodes CallQuickScanRun(cEnums.eScanCategory scanType)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanRunRequest(scanType);
        }
    }

    cEnums.eErrorCodes CallQuickScanPause()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanPauseRequest();
        }
    }

    cEnums.eErrorCodes CallQuickScanResume()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanResumeRequest();
        }
    }

    cEnums.eErrorCodes CallQuickScanStop()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.QuickScanStopRequest();
        }
    }

    cEnums.eErrorCodes CallStartRealTimeProtection()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.StartRealTimeProtection();
        }
    }

    cEnums.eErrorCodes CallStopRealTimeProtection()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.StopRealTimeProtection();
        }
    }

    cEnums.eErrorCodes CallIsServiceRunning()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.IsServiceRunning();
        }
    }

    cEnums.eErrorCodes CallRemoveInfectedFiles()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.RemoveInfectedFiles();
        }
    }

    cEnums.eErrorCodes CallReloadExcludeFiles()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ReloadExcludeFiles();
        }
    }

    cEnums.eErrorCodes CallCleanItemStop()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemStopRequest();
        }
    }

    cEnums.eErrorCodes CallCleanItemResume()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemResumeRequest();
        }
    }

    cEnums.eErrorCodes CallCleanItemPause()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.CleanItemPauseRequest();
        }
    }

    cEnums.eErrorCodes CallDatabaseUpdate()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.DatabaseUpdateRequest();
        }
    }

    cEnums.eErrorCodes CallRemoveOnAccessInfectedFiles(System.Collections.Generic.List<TotalSecurityEngine.Data.cOnAccessInfectedItemData> Items)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.RemoveOnAccessInfectedFiles(Items);
        }
    }

    cEnums.eErrorCodes CallRemoveStartupItems(System.Collections.Generic.List<TotalSecurityEngine.Base.StartupManager.cStartupItem> Items)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.RemoveOnAccessInfectedFiles(Items);
        }
    }

    cEnums.eErrorCodes CallUpdateTrailStatus(bool bAll)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.UpdateTrailStatus(bAll);
        }
    }

    cEnums.eErrorCodes CallUsbScanRun(string sDrive)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.USbScanRunRequest(sDrive);
        }
    }

    cEnums.eErrorCodes CallGetScanLog()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.__nb987dd12576a3fbad88f7bd9();
        }
    }

    cEnums.eErrorCodes CallExecuteWSCCommand()
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ExecuteWSCCommand();
        }
    }

    cEnums.eErrorCodes CallExecuteWSCTimerCommand(int iToken)
    {
        IScannerRequest oScanRequest = channelFactory.CreateChannel();
        using (oScanRequest as IDisposable)
        {
            return oScanRequest.ExecuteWSCTimerCommand(iToken);
        }
    }

    #endregion
}
