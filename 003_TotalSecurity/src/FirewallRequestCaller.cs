/*
 * Sends firewall commands over a named-pipe channel and turns each outcome into an eErrorCodes
 * value. The three call helpers each take a ResultSlot's write lock without waiting, so only one
 * request per slot runs at a time and an overlapping one gets REQUEST_ALREADY_IN_PROCESS. They
 * then check that the client and service are up, run the supplied request delegate, and release
 * the lock in finally. The public request methods wrap CallWithRetry with a delegate that opens a
 * fresh channel, calls one contract operation and disposes it; most share RequestGate, while
 * FirewallRunRequest and ProcessRequest each have their own gate.
 */
using System;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TotalSecurityEngine.Base;

public sealed class FirewallRequestCaller
{
    /// <summary>
    /// Builds the channels used by every request delegate below; it is created once, in the
    /// constructor, from RegionCatalog.FirewallRequestAddress.
    /// </summary>
    private readonly NamedPipeChannelFactory<IFirewallRequest> channelFactory;

    /// <summary>
    /// Gate used only by FirewallRunRequest, so a second start request cannot overlap the first.
    /// </summary>
    public ResultSlot<cEnums.eErrorCodes> RunRequestGate;
    /// <summary>
    /// Shared by the stop, load, custom-database and SSL requests, so while any one of them holds
    /// the lock the others return REQUEST_ALREADY_IN_PROCESS.
    /// </summary>
    public ResultSlot<cEnums.eErrorCodes> RequestGate;

    /// <summary>
    /// Gate for ProcessRequest alone, so the service check can run while a RequestGate call is in
    /// progress.
    /// </summary>
    public ResultSlot<cEnums.eErrorCodes> ProcessRequestGate;

    public FirewallRequestCaller()
    {
        // If any construction step throws, the exception is logged and the fields not yet assigned
        // stay null.
        try
        {

            channelFactory = new NamedPipeChannelFactory<IFirewallRequest>(RegionCatalog.FirewallRequestAddress);
            RunRequestGate = new ResultSlot<cEnums.eErrorCodes>(false);
            RequestGate = new ResultSlot<cEnums.eErrorCodes>(false);
            ProcessRequestGate = new ResultSlot<cEnums.eErrorCodes>(false);
        }
        catch (Exception )
        {
            RegionCatalog.Logger.LogInfo("cFireWallRequestCaller:{0}:", "Null Val Caught");

        }
    }

    /// <summary>
    /// outputParam is the fallback result stored in the gate when the service is not reached or the request
    /// fails.
    /// </summary>
    public cEnums.eErrorCodes CallWithWaitHandle<Tinput, Toutput>(Tinput  input, ref ResultSlot<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        var eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;

        // A zero timeout means the method never waits for the lock, so an overlapping call on the
        // same slot returns at once.
        if (!waitEvent.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            // Reset runs before any check, so every path past the lock starts from a reset slot,
            // including the early return that stores outputParam.
            waitEvent.Reset();
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- started");

            // Both the pipe client and the firewall service must be up; if either check fails,
            // outputParam is stored and the delegate is never called.
            if (!AppGlobals.IsFirewallClientConnected(false) || !AppHost.IsServiceRunning(AppHost.FirewallServiceName))
            {
                RegionCatalog.Logger.LogInfo("Error -Firewall  Client service not able to start - returning!!");
                waitEvent.SetResult(outputParam);

                eReturn = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;



            }

            eReturn = clientRequestFn(input);
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- End");

            // Only a SUCCESS reply goes on to wait. Any other code is returned at once, with outputParam
            // stored.
            if ((eReturn != cEnums.eErrorCodes.SUCCESS))
            {
                RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Failed");
                waitEvent.SetResult(outputParam);
                return eReturn;
            }

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- running");

            // Blocks with no timeout until the slot's Signal is set, which this method never does
            // itself. The write lock stays held while waiting, so other callers on this slot get
            // REQUEST_ALREADY_IN_PROCESS until it ends.
            waitEvent.Signal.WaitOne();
        }
        catch (CommunicationObjectFaultedException cEx)
        {

            // A faulted channel maps to CLIENT_SERVICE_NOT_RUNNING and any other exception below
            // to CLIENT_COMMUNICATION_FAILED; neither path stores outputParam.
            eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallGetResponseBaseFn:Window Service Communication not running:", cEx);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            // Runs on every path after the lock was taken, including the early returns inside try,
            // so the gate is not left locked.
            EnumIterators.ReleaseWriteLockIfHeld(waitEvent.RequestLock);
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Exiting:");
        }

        return eReturn;
    }

    /// <summary>
    /// This is like CallWithWaitHandle, but it returns as soon as clientRequestFn does. It checks only that the
    /// pipe client is up.
    /// </summary>
    public cEnums.eErrorCodes CallWithoutWait<Tinput, Toutput>(Tinput  input, ref ResultSlot<Toutput> waitEvent, Func<Tinput, cEnums.eErrorCodes> clientRequestFn, Toutput outputParam)
    {
        var eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        // Same non-blocking lock as CallWithWaitHandle; unlike it, the slot is not reset and the
        // firewall service state is not checked.
        if (!waitEvent.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }

        try
        {
            if (!AppGlobals.IsFirewallClientConnected(false))
            {

                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                waitEvent.SetResult(outputParam);

                eReturn = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;

            }
            // Whatever code the delegate returns is passed straight back; no result is stored in
            // the slot on this path.
            eReturn = clientRequestFn(input);
        }
        catch (CommunicationObjectFaultedException cEx)
        {

            eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallBaseFn:Window Service Communication not running:", cEx);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", ex);
            eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(waitEvent.RequestLock);
        }

        return eReturn;
    }

    /// <summary>
    /// checkClient chooses whether the pipe client check runs. The module service check always runs.
    /// </summary>
    public cEnums.eErrorCodes CallWithRetry(ref ResultSlot<cEnums.eErrorCodes> waitEvent, Func<cEnums.eErrorCodes> clientRequestFn, bool checkClient)
    {
        var eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        // waitEvent serves only as the lock here; no path in this method stores a result in it.
        if (!waitEvent.RequestLock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {

            // With checkClient false, a disconnected pipe client does not stop the call; the
            // firewall service check below still decides.
            if (checkClient && !AppGlobals.IsFirewallClientConnected(false))
            {

                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;

            }

            if (!AppHost.IsServiceRunning(AppHost.FirewallServiceName))
            {
                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;

            }
            eReturn = clientRequestFn();
        }
        catch (CommunicationObjectFaultedException cEx)
        {
            try
            {
                // One retry after a one-second pause. If the retry faults again,
                // CLIENT_SERVICE_NOT_RUNNING is returned. Any other exception from the retry is
                // not caught by the sibling catch below and leaves the method after finally
                // releases the lock.
                Thread.Sleep(1000);

                // clientRequestFn builds a new channel on each call, so the retry does not reuse the faulted
                // one.
                eReturn = clientRequestFn();

                RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:retry", cEx.Message);
            }
            catch (CommunicationObjectFaultedException )
            {

                eReturn = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
                RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:", cEx.Message);
            }
        }
        catch (Exception ex)
        {
            eReturn = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- error:", ex.Message);
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(waitEvent.RequestLock);
        }

        return eReturn;
    }

   /// <summary>
   /// eReturn starts at NONE and keeps it when CallWithRetry throws. For example, a non-fault
   /// exception on the retry is logged here and NONE is returned instead of an error code.
   /// </summary>
   public  cEnums.eErrorCodes FirewallRunRequest()
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {
            eReturn = CallWithRetry(ref RunRequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                // The as cast lets using dispose the channel when it is IDisposable; when the cast
                // gives null, using disposes nothing.
                using (cWcfClient as IDisposable)
                    return cWcfClient.StartFirewallRequest();
            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - FirewallRunRequest- error:", ex);

        }
        return eReturn;
    }

    public cEnums.eErrorCodes FirewallStopRequest()
    {

        var eReturn = cEnums.eErrorCodes.NONE;

        try
        {


            // Uses RequestGate, so it returns REQUEST_ALREADY_IN_PROCESS while any of the other
            // RequestGate requests is running.
            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.StopFirewallRequest();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - FirewallStopRequest- error:", ex);

        }
        return eReturn;
    }

    public cEnums.eErrorCodes LoadProcessRequest()
    {

        var eReturn = cEnums.eErrorCodes.NONE;

        try
        {


            // Shares RequestGate with the stop request, so a load cannot run alongside a stop.
            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadProcessRequest();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadProcessRequest- error:", ex);

        }
        return eReturn;
    }

    public cEnums.eErrorCodes LoadFirewallSettingRequest()
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {

            eReturn = CallWithRetry(ref RequestGate, () =>
            {

                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadFireWallSettingRequest();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadFireWallSettingRequest- error:", ex);

        }
        return eReturn;
    }

    public cEnums.eErrorCodes LoadProcessSettingsRequest()
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {

            // Calls the contract's LoadRulesRequest operation; the error log below reuses the
            // LoadProcessRequest label.
            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadRulesRequest();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadProcessRequest- error:", ex);

        }
        return eReturn;
    }

    public cEnums.eErrorCodes LoadAllFirewallSettings()
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {

            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadAllFirewallSettings();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadAllFirewallSettings- error:", ex);

        }
        return eReturn;
    }
     
    public cEnums.eErrorCodes LoadCustomDatabase()
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {

            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadCustomDatabase();

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadCustomDatabase- error:", ex);

        }
        return eReturn;
    }

    /// <summary>
    /// ul is captured by the delegate, so the retry after a fault sends the same value to
    /// FirewallSSL.
    /// </summary>
    public cEnums.eErrorCodes StopFilterSsl(bool ul)
    {

        var eReturn = cEnums.eErrorCodes.NONE;
        try
        {

            eReturn = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.FirewallSSL(ul);

            }, true);

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - StopFilterSSL- error:", ex);

        }
        return eReturn;
    }

    /// <summary>
    /// checkClient is false, so only the module service check runs. There is no try here, so exceptions
    /// reach the caller.
    /// </summary>
    public cEnums.eErrorCodes ProcessRequest()
    {

        // The delegate returns the service's own IsServiceRunning reply as an eErrorCodes value,
        // passed back unchanged unless a check or fault replaces it.
        var eReturn = CallWithRetry(ref ProcessRequestGate, () =>
        {
            var cWcfClient = channelFactory.CreateChannel();
            using (cWcfClient as IDisposable)
                return cWcfClient.IsServiceRunning();

        }, false);

        return eReturn;
    }
}
