using System;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TotalSecurityEngine.Base;

/// <summary>
/// Sends requests to the firewall service over a named pipe. Each request runs under a gate whose
/// write lock is tried without waiting, so a second caller on the same gate gets
/// REQUEST_ALREADY_IN_PROCESS instead of blocking.
/// </summary>
public sealed class FirewallRequestCaller
{
    private readonly NamedPipeChannelFactory<IFirewallRequest> channelFactory;

    public ResultSlot<cEnums.eErrorCodes> RunRequestGate;
    public ResultSlot<cEnums.eErrorCodes> RequestGate;

    public ResultSlot<cEnums.eErrorCodes> ProcessRequestGate;

    /// <summary>
    /// The gates are created only after the factory. If the factory throws, the error is logged and
    /// all three gates stay null.
    /// </summary>
    public FirewallRequestCaller()
    {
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
    /// rJ is the fallback result stored in the gate when the service is not reached or the request
    /// fails.
    /// </summary>
    public cEnums.eErrorCodes CallWithWaitHandle<Tinput, Toutput>(Tinput  rI, ref ResultSlot<Toutput> rX, Func<Tinput, cEnums.eErrorCodes> fA, Toutput rJ)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;

        // A zero timeout means the call never blocks here. The lock is taken before the try, so
        // the finally never exits a lock that was not entered.
        if (!rX.adn.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            // Reset runs before the request is sent, so the WaitOne below starts from the state
            // set here.
            rX.adq();
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- started");

            // Both the pipe client and the module service must be up. If either is not, nothing is
            // sent.
            if (!AppGlobals.IsFirewallClientConnected(false) || !AppHost.IsServiceRunning(AppHost.FirewallServiceName))
            {
                RegionCatalog.Logger.LogInfo("Error -Firewall  Client service not able to start - returning!!");
                rX.adq(rJ);

                rR = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;



            }

            rR = fA(rI);
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- End");

            // Only a SUCCESS reply goes on to wait. Any other code is returned at once, with rJ
            // stored.
            if ((rR != cEnums.eErrorCodes.SUCCESS))
            {
                RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Failed");
                rX.adq(rJ);
                return rR;
            }

            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- running");

            // This waits with no timeout while still holding the write lock. Until it is
            // signalled, other calls on this gate return REQUEST_ALREADY_IN_PROCESS.
            rX.Signal.WaitOne();
        }
        catch (CommunicationObjectFaultedException fD)
        {

            rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallGetResponseBaseFn:Window Service Communication not running:", fD);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", rY);
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            // This also runs on the early returns inside the try, so the gate is released on every
            // path.
            EnumIterators.ReleaseWriteLockIfHeld(rX.adn);
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- Exiting:");
        }

        return rR;
    }

    /// <summary>
    /// This is like CallWithWaitHandle, but it returns as soon as fA does. It checks only that the
    /// pipe client is up.
    /// </summary>
    public cEnums.eErrorCodes CallWithoutWait<Tinput, Toutput>(Tinput  rI, ref ResultSlot<Toutput> rA, Func<Tinput, cEnums.eErrorCodes> fA, Toutput rL)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!rA.adn.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }

        try
        {
            if (!AppGlobals.IsFirewallClientConnected(false))
            {

                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                rA.adq(rL);

                rR = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;

            }
            rR = fA(rI);
        }
        catch (CommunicationObjectFaultedException fD)
        {

            rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            RegionCatalog.Logger.LogError("CallBaseFn:Window Service Communication not running:", fD);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("waitEvent.Reset - clientRequestFn- error:", rY);
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(rA.adn);
        }

        return rR;
    }

    /// <summary>
    /// rF chooses whether the pipe client check runs. The module service check always runs.
    /// </summary>
    public cEnums.eErrorCodes CallWithRetry(ref ResultSlot<cEnums.eErrorCodes> rA, Func<cEnums.eErrorCodes> fA, bool rF)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!rA.adn.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {

            if (rF && !AppGlobals.IsFirewallClientConnected(false))
            {

                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                const cEnums.eErrorCodes rZ = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                {
                    rR = rZ;
                }
                return rZ;

            }

            if (!AppHost.IsServiceRunning(AppHost.FirewallServiceName))
            {
                RegionCatalog.Logger.LogInfo("Error - Client service not able to start - returning!!");
                const cEnums.eErrorCodes tZ = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                {
                    rR = tZ;
                }
                return tZ;

            }
            rR = fA();
        }
        catch (CommunicationObjectFaultedException fD)
        {
            // A faulted channel gets one retry after a one-second pause. A second fault maps to
            // CLIENT_SERVICE_NOT_RUNNING. Any other exception from the retry is not caught by the
            // sibling catch and leaves this method.
            try
            {
                Thread.Sleep(1000);

                // fA builds a new channel on each call, so the retry does not reuse the faulted
                // one.
                rR = fA();

                RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:retry", fD.Message);
            }
            catch (CommunicationObjectFaultedException )
            {

                rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
                RegionCatalog.Logger.LogInfo("CallBaseFnNoInputParam: Window Service Communication not running:", fD.Message);
            }
        }
        catch (Exception rY)
        {
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
            RegionCatalog.Logger.LogInfo("waitEvent.Reset - clientRequestFn- error:", rY.Message);
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(rA.adn);
        }

        return rR;
    }

   /// <summary>
   /// This request has its own gate. The other requests below all share RequestGate, so any one of
   /// them running blocks the rest. If an exception escapes, the result stays NONE.
   /// </summary>
   public  cEnums.eErrorCodes FirewallRunRequest()
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {
            rR = CallWithRetry(ref RunRequestGate, () =>
            {
                // A new channel is made per call and disposed through IDisposable when it
                // implements it.
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.StartFirewallRequest();
            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - FirewallRunRequest- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes FirewallStopRequest()
    {

        var rR = cEnums.eErrorCodes.NONE;

        try
        {


            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.StopFirewallRequest();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - FirewallStopRequest- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes LoadProcessRequest()
    {

        var rR = cEnums.eErrorCodes.NONE;

        try
        {


            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadProcessRequest();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadProcessRequest- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes LoadFirewallSettingRequest()
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {

            rR = CallWithRetry(ref RequestGate, () =>
            {

                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadFireWallSettingRequest();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadFireWallSettingRequest- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes LoadProcessSettingsRequest()
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {

            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadRulesRequest();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadProcessRequest- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes LoadAllFirewallSettings()
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {

            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadAllFirewallSettings();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadAllFirewallSettings- error:", rY);

        }
        return rR;
    }
     
    public cEnums.eErrorCodes LoadCustomDatabase()
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {

            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.LoadCustomDatabase();

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - LoadCustomDatabase- error:", rY);

        }
        return rR;
    }

    public cEnums.eErrorCodes StopFilterSsl(bool ul)
    {

        var rR = cEnums.eErrorCodes.NONE;
        try
        {

            rR = CallWithRetry(ref RequestGate, () =>
            {
                var cWcfClient = channelFactory.CreateChannel();
                using (cWcfClient as IDisposable)
                    return cWcfClient.FirewallSSL(ul);

            }, true);

        }
        catch (Exception rY)
        {
            RegionCatalog.Logger.LogError("cFirewallRequestCaller - StopFilterSSL- error:", rY);

        }
        return rR;
    }

    /// <summary>
    /// rF is false, so only the module service check runs. There is no try here, so exceptions
    /// reach the caller.
    /// </summary>
    public cEnums.eErrorCodes ProcessRequest()
    {

        var rR = CallWithRetry(ref ProcessRequestGate, () =>
        {
            var cWcfClient = channelFactory.CreateChannel();
            using (cWcfClient as IDisposable)
                return cWcfClient.IsServiceRunning();

        }, false);

        return rR;
    }
}
