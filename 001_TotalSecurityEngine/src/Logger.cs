using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// The engine log: one timestamped line per call in Logs\TotalSecurityEngine.log under the data
/// folder, written through FileLogger; a scan's own log through LogToFile. It never throws.
/// </summary>
public sealed class Logger
{
    private readonly object gate = new object();

    public void LogError(string message, Exception ex)
    {
        Append(null, "ERROR " + message + " " + (ex == null ? string.Empty : ex.ToString()));
    }

    public void LogError(string format, params object[] args)
    {
        Append(null, "ERROR " + Format(format, args));
    }

    public void LogInfo(string format, params object[] args)
    {
        Append(null, "INFO " + Format(format, args));
    }

    public void LogWarning(string format, params object[] args)
    {
        Append(null, "WARN " + Format(format, args));
    }

    /// <summary>A line in the given log file (the scan and on-access logs).</summary>
    public void LogToFile(string logFilePath, string format, params object[] args)
    {
        Append(logFilePath, Format(format, args));
    }

    /// <summary>Plain text to a file, no timestamp (the UI keeps a downloaded page this way).</summary>
    public void WriteToFile(string text, string path, bool append)
    {
        try
        {
            if (append)
                File.AppendAllText(path, text);
            else
                File.WriteAllText(path, text);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message);
        }
    }

    private static string Format(string format, object[] args)
    {
        if (args == null || args.Length == 0)
            return format;
        try
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
        catch (FormatException)
        {
            return format + " " + string.Join(" ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray());
        }
    }

    private void Append(string path, string text)
    {
        try
        {
            lock (gate)
            {
                if (path == null)
                {
                    FileLogger.SetLogFilePath(RegionCatalog.GetLogFolder() + "\\TotalSecurityEngine.log");
                    FileLogger.WriteLog(text);
                }
                else
                {
                    File.AppendAllText(path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ", CultureInfo.InvariantCulture) + text + Environment.NewLine);
                }
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message);
        }
    }
}
