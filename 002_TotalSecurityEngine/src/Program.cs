using System;
using System.ServiceProcess;
using System.Threading;

/// <summary>
/// The service program: run by the Service Control Manager it hands its services to ServiceBase.Run;
/// run from a console (or under mono) it starts them itself and runs until stopped.
/// </summary>
public static class Program
{
    public static void Main()
    {
        MonitorService scanner = new MonitorService();
        UpdateService firewall = new UpdateService();
        if (Environment.OSVersion.Platform == PlatformID.Win32NT && !Environment.UserInteractive)
        {
            ServiceBase.Run(new ServiceBase[] { scanner, firewall });
            return;
        }
        scanner.StartService();
        firewall.StartService();
        Thread.Sleep(Timeout.Infinite);
    }
}
