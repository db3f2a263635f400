using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// this class provides the api's to managed the memory on runtime, the detail information provides here
/// http://msdn.microsoft.com/en-us/library/ee787088(VS.85).aspx#1
/// http://msdn.microsoft.com/en-us/library/ms686234(VS.85).aspx
/// </summary>
public sealed class MemoryTrimmer
{
    [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

    public static void TrimMemory()
    {
        // Collecting and running finalizers first frees managed memory before the working set is
        // trimmed, so more pages can be released.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            // Passing -1 for both sizes asks Windows to remove as many pages as possible from the
            // working set. The result is not checked.
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }
    }

    /// <summary>
    /// Clears Memory Garbage
    /// </summary>
    public static void CollectGarbage()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();   
    }
}
