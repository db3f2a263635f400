/*
 * Scan-engine callbacks arrive over WCF and are passed on to the main window's view model, which
 * is reached through App.mainWindow and its DataContext cast to MainWindowViewModel. Each handler
 * hands its work to DispatcherHelper.Invoke with the application's dispatcher instead of calling
 * the view model from the WCF call's own thread. The returned code reports whether the message was
 * passed on. Guarded handlers return FAILED when the window or payload is null. Otherwise SUCCESS
 * is returned, even after a logged exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TotalSecurityEngine.Base;
using System.ServiceModel;
using TotalSecurityEngine.IPC;
using System.Windows;
using TotalSecurity.Views;
using TotalSecurityEngine.Data;

/// <summary>
/// WCF creates a new instance for every call and lets calls run at the same time, so state must not
/// be kept in fields between calls.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class ServiceContract2 : IScanResponseService
{
    public ServiceContract2() { }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes ScannerProgressResponse(wcfCommunicationProgress wcfCommunicationProgress)
    {
        // The check runs before anything is dispatched, so a null window or null progress object
        // costs no dispatcher work and the engine gets FAILED at once.
        if (App.mainWindow == null || wcfCommunicationProgress==null)
            return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;

        DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).OnScanProgressReceived(wcfCommunicationProgress));
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes InfectedItemFoundResponse(cInfectedItemData InfectedItem, int infectionCount)
    {
        if (App.mainWindow == null || InfectedItem == null)
            return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;

        // The engine's running infection count goes along with the item, so the view model does
        // not have to count items itself.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).UpdateMalwareFound(InfectedItem, infectionCount));
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes InfectedOnAccessFoundResponse(cInfectedItemData InfectedItem)
    {
        if (App.mainWindow == null || InfectedItem == null)
            return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
        // On-access finds go to QueueMalwareFound rather than UpdateMalwareFound and carry no
        // count.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).QueueMalwareFound(InfectedItem));
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes StopScanResponse()
    {
        // The stop acknowledgement does no UI work and cannot fail.
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes FileDeleteResponse(cCleanInfectedItems InfectedItems)
    {
        if (App.mainWindow == null || InfectedItems == null)
            return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).RemoveFileFromList(InfectedItems));
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and the caller still receives SUCCESS because
            // the payload had already passed the null checks.
            RegionCatalog.Logger.LogError("FileDeleteResponse() : ", ex.Message);
        }
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes FinishScanResponse()
    {
        try
        {
            // This handler reads App.mainWindow without the guard used above. Whatever exception
            // comes back out of the Invoke call is logged, and SUCCESS is returned anyway.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowScanFinishScreen();
            });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("FinishScanResponse() : ", ex.Message);
        }
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes InfectedOnAccessDeleteResponse(List<cInfectedItemData> list)
    {
        try
        {
            // Here the guard sits inside the try, but it still returns FAILED before any dispatch
            // when the window or the list is null.
            if (App.mainWindow == null || list == null)
                return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).OnInstanceMessageReceived(list));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerResponseHandler|InfectedOnAccessDeleteResponse {0}", ex);
        }
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    /// <summary>
    /// Receives response from WCF when cleaning finishes
    /// </summary>
    /// <returns>always return success.</returns>
    public TotalSecurityEngine.Base.cEnums.eErrorCodes FinishCleanResponse()
    {
        try
        {
            RegionCatalog.Logger.LogError("Received Scan Finnised");
            // The view model's clean-finished screen is shown in the same dispatched way as the
            // scan-finished screen.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowCleanFinish();
            });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerResponseHandler|FinishCleanResponse {0}", ex);
        }
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    /// <summary>
    /// Receives response from WCF when on access device plugged in
    /// </summary>
    /// <returns>always return success.</returns>
    public TotalSecurityEngine.Base.cEnums.eErrorCodes OnAccessStartResponse()
    {
        try
        {
            // True switches on-access protection on in the view model. No handler shown here
            // passes false.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).OnAccessEnableDisable(true);
            });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerResponseHandler|OnAccessStartResponse {0}", ex);
        }
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }

    public TotalSecurityEngine.Base.cEnums.eErrorCodes USBScannerProgressResponse(wcfUSBProgress usbProgress)
    {
        if (App.mainWindow == null || usbProgress == null)
            return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
        // USB scan progress uses its own view-model entry point, separate from the main scan's
        // progress, under the same null guard.
        DispatcherHelper.Invoke(Application.Current.Dispatcher, () => ((MainWindowViewModel)App.mainWindow.DataContext).ReceiveUsbScanProgress(usbProgress));
        return TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
    }
}
