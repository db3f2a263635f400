// Plain stand-in for the Avira SAVAPI .NET scanning engine library (Avira.SavapiNET), a whole
// engine that can't be had here. Written from the project's callers (ScanningEngine.cs), with
// only the types and members they use.
// It knows one signature, the EICAR anti-virus test string: a scanned file whose bytes hold it is
// reported Infected ("Eicar-Test-Signature"), any other readable file Clean, an unreadable one
// through OnReportError. Scans run in the caller's thread. Options are kept as plain values.
// On-access: Savapi.onAccess.ReportFileAccess(path) stands for the file-system hook; while the
// on-access scan is started it scans the file with the on-access scanner (OnPreScan,
// OnReportFileStatus) and raises OnAccessFileResult, returning the action the handlers chose.

using System;
using System.IO;
using System.Text;

namespace Avira.SavapiNET
{
    public enum Status
    {
        APIVER_DOES_NOT_MATCH = 1,
        NOT_INITIALIZED = 2,
        FILE_READ_ERROR = 3,
        OA_SCAN_IN_PROGRESS = 2003,
        OA_SCAN_NOT_RUNNING = 2004
    }

    public enum ScanStatus { Clean, Infected, Suspicious }

    public enum HeuristicDetectionLevels { MEDIUM_LEVEL_OF_DETECTION }

    public enum ProtectionCloud { PROTECTIONCLOUD_USE_OPTIONS_INI_SETTING }

    public enum OnAccessScan { ENABLE_ONACCESS_COMPONENT_WITH_OPTIONS_INI }

    public enum EngineReloadHandling { CREATE_SCANNER_ON_RELOAD }

    public enum OnAccessScanAction { DO_NOTHING, INFECTED_OBJECT_MOVE_TO_QUARANTINE }

    public class SavapiException : Exception
    {
        public SavapiException(Status code, string message) : base(message)
        {
            Code = code;
        }

        public Status Code { get; private set; }
    }

    public class SavapiGlobalInitProperties
    {
        public int ProductId { get; set; }
    }

    public class FileDetails
    {
        public string Name { get; set; }
        // 0: the file itself (the stand-in does not look into archives or embedded objects).
        public int Type { get; set; }
    }

    public class MalwareInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }

    public class FileStatusData
    {
        public FileDetails FileDetails { get; set; }
        public ScanStatus ScanAnswer { get; set; }
        public MalwareInfo MalwareInfo { get; set; }
    }

    public class ErrorData
    {
        public int Code { get; set; }
        public FileDetails FileDetails { get; set; }
    }

    public class FileStatusEventArgs : EventArgs
    {
        public FileStatusData FileStatusData { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorData ErrorData { get; set; }
    }

    public class PreScanEventArgs : EventArgs
    {
    }

    public class OnAccessFileResult
    {
        public string Filename { get; set; }
    }

    public class OnAccessFileResultEventArgs : EventArgs
    {
        public OnAccessFileResult OnAccessFileResult { get; set; }
        public OnAccessScanAction OnAccessScanAction { get; set; }
    }

    public class OnAccessInstanceEventArgs : EventArgs
    {
        public Scanner scanner { get; set; }
    }

    public class ScannerOptions
    {
        public bool ScanArchive { get; set; }
        public bool ScanProgress { get; set; }
        public long ArchiveMaxCount { get; set; }
        public long ArchiveMaxRatio { get; set; }
        public long ArchiveMaxRecursion { get; set; }
        public long ArchiveMaxSize { get; set; }
        public bool MailboxScan { get; set; }
        public bool MimeScan { get; set; }
        public bool HeuristicMacroDetection { get; set; }
        public HeuristicDetectionLevels HeuristicLevel { get; set; }
        public string ScanMode { get; set; }
        public bool FPC { get; set; }
        public bool Repair { get; set; }

        public string SavapiVersion { get { return "1.0.0"; } }
        public string SavapiEngineVersion { get { return "1.0.0"; } }
        public string VdfVersion { get { return "1.0.0"; } }
        // The stand-in's signature set is the EICAR test string alone.
        public long VdfNumberOfSignatures { get { return 1; } }

        // The one signature belongs to every category, so there is nothing to switch on.
        public void EnableAllCategories()
        {
        }
    }

    public class ScannerUserData
    {
        public bool malwareFound;
        public string malwareName;
    }

    public interface IScanner
    {
        ScannerOptions Options { get; }
        event EventHandler<FileStatusEventArgs> OnReportFileStatus;
        event EventHandler<ErrorEventArgs> OnReportError;
        void ScanFile(string path);
        void AbortScan();
    }

    public class Scanner : IScanner, IDisposable
    {
        private static readonly byte[] Eicar = Encoding.ASCII.GetBytes(
            @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*");

        private volatile bool abortRequested;
        private bool disposed;

        public Scanner()
        {
            Options = new ScannerOptions();
            userData = new ScannerUserData();
        }

        public ScannerOptions Options { get; private set; }
        public ScannerUserData userData { get; private set; }

        public event EventHandler<PreScanEventArgs> OnPreScan;
        public event EventHandler<FileStatusEventArgs> OnReportFileStatus;
        public event EventHandler<ErrorEventArgs> OnReportError;
        public event EventHandler<OnAccessFileResultEventArgs> OnAccessFileResult;

        /// <summary>Scans a file, or every file under a folder.</summary>
        public void ScanFile(string path)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            abortRequested = false;
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                ScanFolder(path);
            }
            else
            {
                ScanOne(path);
            }
        }

        public void AbortScan()
        {
            abortRequested = true;
        }

        public void Dispose()
        {
            disposed = true;
            OnPreScan = null;
            OnReportFileStatus = null;
            OnReportError = null;
            OnAccessFileResult = null;
        }

        internal OnAccessScanAction ScanAccessedFile(string path)
        {
            ScanFile(path);
            var args = new OnAccessFileResultEventArgs
            {
                OnAccessFileResult = new OnAccessFileResult { Filename = path },
                OnAccessScanAction = OnAccessScanAction.DO_NOTHING
            };
            var handler = OnAccessFileResult;
            if (handler != null)
            {
                handler(this, args);
            }

            return args.OnAccessScanAction;
        }

        private void ScanFolder(string folder)
        {
            string[] files;
            string[] folders;
            try
            {
                files = Directory.GetFiles(folder);
                folders = Directory.GetDirectories(folder);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                ReportError(folder);
                return;
            }

            foreach (var file in files)
            {
                if (abortRequested)
                {
                    return;
                }

                ScanOne(file);
            }

            foreach (var sub in folders)
            {
                if (abortRequested)
                {
                    return;
                }

                // Linked folders are not followed, so a link loop cannot recurse forever.
                if ((new DirectoryInfo(sub).Attributes & FileAttributes.ReparsePoint) == 0)
                {
                    ScanFolder(sub);
                }
            }
        }

        private void ScanOne(string path)
        {
            var preScan = OnPreScan;
            if (preScan != null)
            {
                preScan(this, new PreScanEventArgs());
            }

            bool infected;
            try
            {
                infected = HoldsEicar(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException ||
                                       ex is ArgumentException || ex is NotSupportedException)
            {
                ReportError(path);
                return;
            }

            var data = new FileStatusData
            {
                FileDetails = new FileDetails { Name = path, Type = 0 },
                ScanAnswer = infected ? ScanStatus.Infected : ScanStatus.Clean,
                MalwareInfo = infected
                    ? new MalwareInfo
                    {
                        Name = "Eicar-Test-Signature",
                        Type = "virus",
                        Message = "Contains code of the Eicar-Test-Signature virus"
                    }
                    : new MalwareInfo { Name = string.Empty, Type = string.Empty, Message = string.Empty }
            };
            var handler = OnReportFileStatus;
            if (handler != null)
            {
                handler(this, new FileStatusEventArgs { FileStatusData = data });
            }
        }

        private void ReportError(string path)
        {
            var handler = OnReportError;
            if (handler != null)
            {
                handler(this, new ErrorEventArgs
                {
                    ErrorData = new ErrorData
                    {
                        Code = (int) Status.FILE_READ_ERROR,
                        FileDetails = new FileDetails { Name = path, Type = 0 }
                    }
                });
            }
        }

        // Reads the file in blocks, keeping the last bytes of each block so that a string
        // crossing a block boundary is still found.
        private static bool HoldsEicar(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read,
                       FileShare.ReadWrite | FileShare.Delete))
            {
                var buffer = new byte[81920];
                int kept = 0;
                int read;
                while ((read = stream.Read(buffer, kept, buffer.Length - kept)) > 0)
                {
                    int filled = kept + read;
                    for (int i = 0; i + Eicar.Length <= filled; i++)
                    {
                        int j = 0;
                        while (j < Eicar.Length && buffer[i + j] == Eicar[j])
                        {
                            j++;
                        }

                        if (j == Eicar.Length)
                        {
                            return true;
                        }
                    }

                    kept = Math.Min(Eicar.Length - 1, filled);
                    Buffer.BlockCopy(buffer, filled - kept, buffer, 0, kept);
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Scans run one at a time in the caller's thread here, so a pool of scanners
    /// works as one scanner.
    /// </summary>
    public class ScannerPool : Scanner
    {
        public ScannerPool(int count)
        {
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException("count");
            }
        }
    }

    /// <summary>The on-access component: its options, its scanner, and its started state.</summary>
    public class OnAccess
    {
        internal Scanner scanner;
        internal bool running;

        public string ExtensionsList { get; set; }
        public bool ScanAtFileChanges { get; set; }
        public int ScanTimeout { get; set; }
        public bool ScanNetworkDrives { get; set; }
        public string ExceptedFiles { get; set; }

        /// <summary>
        /// A file was accessed: while the on-access scan is started, scans it with the on-access
        /// scanner and raises OnAccessFileResult; returns the action the handlers set
        /// (DO_NOTHING when the scan is not started).
        /// </summary>
        public OnAccessScanAction ReportFileAccess(string path)
        {
            if (!running || scanner == null)
            {
                return OnAccessScanAction.DO_NOTHING;
            }

            return scanner.ScanAccessedFile(path);
        }
    }

    public static class Savapi
    {
        private static bool initialized;

        public static readonly OnAccess onAccess = new OnAccess();

        public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerInitCallback;
        public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerUninitCallback;

        public static void Initialize(SavapiGlobalInitProperties properties, ProtectionCloud protectionCloud,
            OnAccessScan onAccessScan, EngineReloadHandling engineReloadHandling)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            initialized = true;
        }

        /// <summary>Stops and releases the on-access scanner and forgets the callbacks.</summary>
        public static void Uninitialize()
        {
            onAccess.running = false;
            if (onAccess.scanner != null)
            {
                var handler = OnAccessScannerUninitCallback;
                if (handler != null)
                {
                    handler(null, new OnAccessInstanceEventArgs { scanner = onAccess.scanner });
                }

                onAccess.scanner.Dispose();
                onAccess.scanner = null;
            }

            OnAccessScannerInitCallback = null;
            OnAccessScannerUninitCallback = null;
            initialized = false;
        }

        public static IScanner CreateScanner()
        {
            CheckInitialized();
            return new Scanner();
        }

        public static void OnAccessCreateScanners()
        {
            CheckInitialized();
            if (onAccess.scanner != null)
            {
                return;
            }

            onAccess.scanner = new Scanner();
            var handler = OnAccessScannerInitCallback;
            if (handler != null)
            {
                handler(null, new OnAccessInstanceEventArgs { scanner = onAccess.scanner });
            }
        }

        public static void OnAccessStartScan()
        {
            CheckInitialized();
            if (onAccess.running)
            {
                throw new SavapiException(Status.OA_SCAN_IN_PROGRESS, "OAScanInProgress: the on-access scan is already started");
            }

            onAccess.running = true;
        }

        public static void OnAccessStopScan()
        {
            if (!onAccess.running)
            {
                throw new SavapiException(Status.OA_SCAN_NOT_RUNNING, "The on-access scan is not started");
            }

            onAccess.running = false;
        }

        private static void CheckInitialized()
        {
            if (!initialized)
            {
                throw new SavapiException(Status.NOT_INITIALIZED, "Savapi is not initialized");
            }
        }
    }
}
