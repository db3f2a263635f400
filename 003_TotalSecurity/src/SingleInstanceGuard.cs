using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

/// <summary>
/// Lets one copy of the program run per user: the first takes a named mutex and listens on a
/// named pipe of the same name; a later copy hands its command line over that pipe and ends. The
/// running copy gets the arguments through IPathListValidator.ValidatePaths on its UI thread.
/// </summary>
public static class SingleInstanceGuard<TApp> where TApp : Application, IPathListValidator
{
    private static Mutex instanceMutex;

    public static bool InitializeAsFirstInstance(string uniqueName)
    {
        string name = uniqueName + Environment.UserName;
        bool first;
        instanceMutex = new Mutex(true, name, out first);
        if (first)
        {
            Thread listener = new Thread(() => Listen(name));
            listener.IsBackground = true;
            listener.Start();
        }
        else
        {
            SendArguments(name, Environment.GetCommandLineArgs());
        }
        return first;
    }

    public static void Cleanup()
    {
        if (instanceMutex != null)
        {
            instanceMutex.Close();
            instanceMutex = null;
        }
    }

    private static void Listen(string name)
    {
        try
        {
            while (true)
            {
                List<string> args = new List<string>();
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(name, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    using (StreamReader reader = new StreamReader(pipe))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            args.Add(line);
                    }
                }
                Application app = Application.Current;
                if (app != null)
                    app.Dispatcher.BeginInvoke(new Action(() => ((TApp)app).ValidatePaths(args)));
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("SingleInstanceGuard|Listen|", ex);
        }
    }

    private static void SendArguments(string name, IList<string> args)
    {
        try
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", name, PipeDirection.Out))
            {
                pipe.Connect(5000);
                using (StreamWriter writer = new StreamWriter(pipe))
                {
                    foreach (string arg in args)
                        writer.WriteLine(arg);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("SingleInstanceGuard|SendArguments|", ex);
        }
    }
}
