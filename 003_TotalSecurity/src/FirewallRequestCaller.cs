using System;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DorveNiaEngine.Base;

/// <summary>
/// Sends requests to the firewall service over a named pipe. Each request runs under a gate whose
/// write lock is tried without waiting, so a second caller on the same gate gets
/// REQUEST_ALREADY_IN_PROCESS instead of blocking.
/// </summary>
public sealed class FirewallRequestCaller
{
    private readonly NamedPipeChannelFactory<IFirewallRequest> channelFactory;

    public RequestGate<cEnums.eErrorCodes> RunRequestGate;
    public RequestGate<cEnums.eErrorCodes> RequestGate;

    public RequestGate<cEnums.eErrorCodes> ProcessRequestGate;

    /// <summary>
    /// The gates are created only after the factory. If the factory throws, the error is logged and
    /// all three gates stay null.
    /// </summary>
    public FirewallRequestCaller()
    {
        try
        {

            channelFactory = new NamedPipeChannelFactory<IFirewallRequest>(AppHost.StgClientBase);
            RunRequestGate = new RequestGate<cEnums.eErrorCodes>(false);
            RequestGate = new RequestGate<cEnums.eErrorCodes>(false);
            ProcessRequestGate = new RequestGate<cEnums.eErrorCodes>(false);
        }
        catch (Exception )
        {
            AppHost.ErrorLogger.Log("cFireWallRequestCaller:{0}:", "Null Val Caught");

        }
    }

    /// <summary>
    /// rJ is the fallback result stored in the gate when the service is not reached or the request
    /// fails.
    /// </summary>
    public cEnums.eErrorCodes CallWithWaitHandle<Tinput, Toutput>(Tinput  rI, ref RequestGate<Toutput> rX, Func<Tinput, cEnums.eErrorCodes> fA, Toutput rJ)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;

        // A zero timeout means the call never blocks here. The lock is taken before the try, so
        // the finally never exits a lock that was not entered.
        if (!rX.Lock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {
            // Reset runs before the request is sent, so the WaitOne below starts from the state
            // set here.
            rX.Reset();
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- started");

            // Both the pipe client and the module service must be up. If either is not, nothing is
            // sent.
            if (!AppHost.IsStgClientUp(false) || !AppHost.IsServiceOk(AppHost.ModSvcName))
            {
                AppHost.ErrorLogger.Log("Error -Firewall  Client service not able to start - returning!!");
                rX.SetResult(rJ);

                rR = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;



            }

            rR = fA(rI);
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- End");

            // Only a SUCCESS reply goes on to wait. Any other code is returned at once, with rJ
            // stored.
            if ((rR != cEnums.eErrorCodes.SUCCESS))
            {
                AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- Failed");
                rX.SetResult(rJ);
                return rR;
            }

            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- running");

            // This waits with no timeout while still holding the write lock. Until it is
            // signalled, other calls on this gate return REQUEST_ALREADY_IN_PROCESS.
            rX.WaitEvent.WaitOne();
        }
        catch (CommunicationObjectFaultedException fD)
        {

            rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            AppHost.ErrorLogger.Log("CallGetResponseBaseFn:Window Service Communication not running:", fD);

        }
        catch (Exception rY)
        {
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- error:", rY);
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            // This also runs on the early returns inside the try, so the gate is released on every
            // path.
            LockHelper.ExitWriteLock(rX.Lock);
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- Exiting:");
        }

        return rR;
    }

    /// <summary>
    /// This is like CallWithWaitHandle, but it returns as soon as fA does. It checks only that the
    /// pipe client is up.
    /// </summary>
    public cEnums.eErrorCodes CallWithoutWait<Tinput, Toutput>(Tinput  rI, ref RequestGate<Toutput> rA, Func<Tinput, cEnums.eErrorCodes> fA, Toutput rL)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!rA.Lock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }

        try
        {
            if (!AppHost.IsStgClientUp(false))
            {

                AppHost.ErrorLogger.Log("Error - Client service not able to start - returning!!");
                rA.SetResult(rL);

                rR = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                return cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;

            }
            rR = fA(rI);
        }
        catch (CommunicationObjectFaultedException fD)
        {

            rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
            AppHost.ErrorLogger.Log("CallBaseFn:Window Service Communication not running:", fD);

        }
        catch (Exception rY)
        {
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- error:", rY);
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        }
        finally
        {
            LockHelper.ExitWriteLock(rA.Lock);
        }

        return rR;
    }

    /// <summary>
    /// rF chooses whether the pipe client check runs. The module service check always runs.
    /// </summary>
    public cEnums.eErrorCodes CallWithRetry(ref RequestGate<cEnums.eErrorCodes> rA, Func<cEnums.eErrorCodes> fA, bool rF)
    {
        var rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
        if (!rA.Lock.TryEnterWriteLock(0))
        {
            return cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
        }
        try
        {

            if (rF && !AppHost.IsStgClientUp(false))
            {

                AppHost.ErrorLogger.Log("Error - Client service not able to start - returning!!");
                const cEnums.eErrorCodes rZ = cEnums.eErrorCodes.FIREWALL_CLIENT_NOT_REACHABLE;
                {
                    rR = rZ;
                }
                return rZ;

            }

            if (!AppHost.IsServiceStarted(AppHost.ModSvcName))
            {
                AppHost.ErrorLogger.Log("Error - Client service not able to start - returning!!");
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

                AppHost.ErrorLogger.Log("CallBaseFnNoInputParam: Window Service Communication not running:retry", fD.Message);
            }
            catch (CommunicationObjectFaultedException )
            {

                rR = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
                AppHost.ErrorLogger.Log("CallBaseFnNoInputParam: Window Service Communication not running:", fD.Message);
            }
        }
        catch (Exception rY)
        {
            rR = cEnums.eErrorCodes.CLIENT_COMMUNICATION_FAILED;
            AppHost.ErrorLogger.Log("waitEvent.Reset - clientRequestFn- error:", rY.Message);
        }
        finally
        {
            LockHelper.ExitWriteLock(rA.Lock);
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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - FirewallRunRequest- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - FirewallStopRequest- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - LoadProcessRequest- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - LoadFireWallSettingRequest- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - LoadProcessRequest- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - LoadAllFirewallSettings- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - LoadCustomDatabase- error:", rY);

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
            AppHost.ErrorLogger.Log("cFirewallRequestCaller - StopFilterSSL- error:", rY);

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
