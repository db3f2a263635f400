/*
 * Lists every file and directory on a volume by enumerating its USN records through
 * DeviceIoControl instead of walking folders. FindAllFiles allocates a 64 KB native buffer, opens
 * the volume and repeatedly requests batches of records, storing each as a FileRecord keyed by its
 * file reference. It then rebuilds each full path by following parent references through that
 * dictionary. The results are merged into the caller's map from lowercased directory path to
 * lowercased file names. CancelRequested can stop either phase, and CleanupObjects releases the
 * handle and buffer the scan allocated.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public sealed class MftFileScanner
{
    /// <summary>
    /// Polled between DeviceIoControl calls, between records and between dictionary entries;
    /// setting it stops the scan early and leaves Files partly filled.
    /// </summary>
    internal bool CancelRequested;
    /// <summary>
    /// Native buffer that receives each batch. While it is non-zero, FindAllFiles refuses to start
    /// another scan.
    /// </summary>
    private IntPtr m_brBufferHandle;
    /// <summary>
    /// Volume handle from OpenVolume; CleanupObjects sets it to -1 after closing it.
    /// </summary>
    private IntPtr m_drVolumeData;
    private int m_iMFTBufferLength;
    private string m_sVolume;

    public MftFileScanner()
    {
    }

    [DllImport("kernel32.dll", CharSet=CharSet.Auto, ExactSpelling=true, SetLastError=true)]
    private static extern bool DeviceIoControl(IntPtr hDevice, int dwIOControlCode, ref UsnEnumRequest med, int nInBufferSize, IntPtr pOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);
    [DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
    private static extern IntPtr CreateFile(string fileName, int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);
    /// <summary>
    /// Stores the drive as given and opens the device path \\.\ plus the drive, for example \\.\C:
    /// for C:. Returns the CreateFile handle, which is -1 on failure, or IntPtr.Zero if the call
    /// throws.
    /// </summary>
    private IntPtr OpenVolume(string DriveLetter)
    {
        IntPtr ptr2 = new IntPtr();
        try
        {
            this.m_sVolume = DriveLetter;
            DriveLetter = @"\\.\" + DriveLetter;
            ptr2 = CreateFile(DriveLetter, -2147483648, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
        }
        catch (Exception exception)
        {
            AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|OpenVolume|", exception);
        }
        return ptr2;
    }

    /// <summary>
    /// Closes the volume handle and frees the buffer when they are non-zero. The buffer is reset to
    /// zero so a later FindAllFiles can allocate again.
    /// </summary>
    private void CleanupObjects()
    {
        try
        {
            if (this.m_drVolumeData != IntPtr.Zero)
            {
                CloseHandle(this.m_drVolumeData);
                this.m_drVolumeData = new IntPtr(-1);
            }
            if (this.m_brBufferHandle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.m_brBufferHandle);
                this.m_brBufferHandle = IntPtr.Zero;
            }
        }
        catch (Exception exception)
        {
            AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|CleanupObjects|", exception);
        }
    }

    /// <summary>
    /// Files must be non-null and may already hold entries: existing directory keys get file names
    /// appended and new keys are created, so results are merged, not replaced.
    /// </summary>
    public void FindAllFiles(string sDrive, ref Dictionary<string, List<string>> Files)
    {
        string str;
        Dictionary<long, FileRecord> dictionary = null;
        bool ownsBuffer = false;
        try
        {
            int read = 0;
            int iReturn = 0;
            dictionary = new Dictionary<long, FileRecord>();
            bool isFile = false;
            // A buffer already present makes this call log and return without scanning.
            if (this.m_brBufferHandle != IntPtr.Zero)
            {
                AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|FindAllFiles|" + "invalid buffer", new object[0]);
            }
            else
            {
                this.m_iMFTBufferLength = 0x10000;
                this.m_brBufferHandle = Marshal.AllocHGlobal(this.m_iMFTBufferLength);
                ownsBuffer = true;
                // Trailing backslashes are removed so C:\ becomes C:, the form both OpenVolume and
                // the path building below expect.
                sDrive = sDrive.TrimEnd(new char[] { '\\' });
                this.m_drVolumeData = this.OpenVolume(sDrive);
                // -1 is the failure handle from CreateFile; the scan stops here and the buffer is
                // freed.
                if (this.m_drVolumeData == new IntPtr(-1))
                {
                    AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|FindAllFiles|" + "Couldn't open handle to the volume.", new object[0]);
                    this.CleanupObjects();
                }
                else
                {
                    UsnEnumRequest med;
                    // A starting reference of 0 with USN bounds from 0 to Int64.MaxValue asks for
                    // every record from the start.
                    med.StartReference = 0L;
                    med.LowUsn = 0L;
                    med.HighUsn = 0x7fffffffffffffffL;
                    do
                    {
                        // The loop ends on a false return from DeviceIoControl, on cancellation,
                        // or at the loop condition when a batch holds nothing beyond its 8-byte
                        // header.
                        if (this.CancelRequested || !DeviceIoControl(this.m_drVolumeData, 0x900b3, ref med, Marshal.SizeOf(med), this.m_brBufferHandle, this.m_iMFTBufferLength, ref read, IntPtr.Zero))
                        {
                            break;
                        }
                        iReturn = read;
                        // Each batch begins with an 8-byte value, read below as the next start
                        // reference, followed by packed records; parsing starts after that header.
                        IntPtr ptr = new IntPtr(this.m_brBufferHandle.ToInt64() + 8);
                        // read counts the bytes left in this batch and each record subtracts its
                        // RecordLength. For example, a batch of 8 + 96 + 104 bytes yields two
                        // records and stops at 8.
                        while (read > 8)
                        {
                            UsnRecord usn_record = default(UsnRecord);
                            try
                            {
                                if (this.CancelRequested)
                                {
                                    break;
                                }
                                usn_record = (UsnRecord) Marshal.PtrToStructure(ptr, usn_record.GetType());
                                // FileNameOffset is relative to the record start and
                                // FileNameLength counts bytes of UTF-16, so a length of 20 gives a
                                // 10-character name.
                                string str2 = Marshal.PtrToStringUni(new IntPtr(ptr.ToInt64() + usn_record.FileNameOffset), usn_record.FileNameLength / 2);
                                isFile = (usn_record.FileAttributes & FileAttribute.Directory) != FileAttribute.Directory;
                                // Add throws on a repeated FileReferenceNumber; the catch below
                                // logs it and still advances past the record.
                                dictionary.Add(usn_record.FileReferenceNumber, new FileRecord(usn_record.FileReferenceNumber, usn_record.ParentFileReferenceNumber, str2, isFile));
                                ptr = new IntPtr(ptr.ToInt64() + usn_record.RecordLength);
                                read -= usn_record.RecordLength;
                            }
                            catch (Exception exception)
                            {
                                AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|FindAllFiles|in while loop|", exception);
                                // If PtrToStructure itself failed, usn_record is still default
                                // with RecordLength 0, and advancing by 0 would repeat forever, so
                                // the batch is abandoned instead.
                                if (usn_record.RecordLength <= 0)
                                {
                                    break;
                                }
                                ptr = new IntPtr(ptr.ToInt64() + usn_record.RecordLength);
                                read -= usn_record.RecordLength;
                            }
                        }
                        // The batch's leading 8 bytes become the next request's StartReference, so
                        // the following call continues where this batch ended.
                        med.StartReference = Marshal.ReadInt64(this.m_brBufferHandle, 0);
                    }
                    while (iReturn > 8);
                    // Path building runs only after all batches are collected, so a parent can be
                    // found whichever batch it arrived in.
                    using (Dictionary<long, FileRecord>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            FileRecord current = enumerator.Current;
                            try
                            {
                                if (this.CancelRequested)
                                {
                                    break;
                                }
                                if (current.IsFile)
                                {
                                    str = current.FileName;
                                    FileRecord entry = current;
                                    // Prefixes each ancestor name found in the dictionary and
                                    // stops at the first missing parent reference. For example,
                                    // a.txt under docs, whose own parent is not in the dictionary,
                                    // becomes docs\a.txt.
                                    while (dictionary.TryGetValue(entry.ParentReference, out entry))
                                    {
                                        str = entry.FileName + @"\" + str;
                                    }
                                    // Prefixing the drive and lowercasing gives c:\docs\a.txt for
                                    // drive C:.
                                    str = (sDrive + @"\" + str).ToLower();
                                    // The key is the path up to the last backslash, c:\docs in
                                    // that example. A file at the root yields c:, which gets a
                                    // backslash appended to become c:\.
                                    string key = str.Substring(0, str.LastIndexOf(@"\"));
                                    if (key.EndsWith(":"))
                                    {
                                        key = key + @"\";
                                    }
                                    if (Files.ContainsKey(key))
                                    {
                                        // Only the bare lowercased file name goes into the list;
                                        // the directory is the key.
                                        Files[key].Add(current.FileName.ToLower());
                                    }
                                    else
                                    {
                                        Files.Add(key, new List<string> { current.FileName.ToLower() });
                                    }
                                }
                                else
                                {
                                    // Directories are built the same way and get an empty list
                                    // only if their path is not yet a key, so file names already
                                    // added under it are kept.
                                    string str3 = current.FileName;
                                    FileRecord entry2 = current;
                                    while (dictionary.TryGetValue(entry2.ParentReference, out entry2))
                                    {
                                        str3 = entry2.FileName + @"\" + str3;
                                    }
                                    str3 = (sDrive + @"\" + str3).ToLower();
                                    if (str3.EndsWith(":"))
                                    {
                                        str3 = str3 + @"\";
                                    }
                                    if (!Files.ContainsKey(str3))
                                    {
                                        Files.Add(str3, new List<string>());
                                    }
                                }
                            }
                            catch (Exception exception3)
                            {
                                // An error on one entry is logged and enumeration continues with
                                // the next entry.
                                AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|FindAllFiles|in foreach loop|", exception3);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exception4)
        {
            AppHost.ErrorLogger.ErrorLog("cMFTFileScanner|FindAllFiles|", exception4);
        }
        finally
        {
            dictionary = null;
            // Only the call that allocated the buffer releases it, so a second call does not free
            // the running scan's buffer.
            if (ownsBuffer)
            {
                this.CleanupObjects();
            }
        }
    }

    [DllImport("kernel32.dll", CharSet=CharSet.Auto, ExactSpelling=true, SetLastError=true)]
    private static extern int CloseHandle(IntPtr hObject);
    [DllImport("ntdll.dll", CharSet=CharSet.Auto, ExactSpelling=true, SetLastError=true)]
    private static extern int NtCreateFile(ref IntPtr FileHandle, int DesiredAccess, ref ObjectAttributes ObjectAttributes, ref IoStatusBlock IoStatusBlock, int AllocationSize, int FileAttributes, int ShareAccess, int CreateDisposition, int CreateOptions, int EaBuffer, int EaLength);
    [DllImport("ntdll.dll", CharSet=CharSet.Auto, ExactSpelling=true, SetLastError=true)]
    private static extern int NtQueryInformationFile(IntPtr FileHandle, ref IoStatusBlock IoStatusBlock, IntPtr pInfoBlock, int Length, int FileInformationClass);

    public delegate void FileFoundHandler(string Directory, long PartitionSize);

    public delegate void FileAttributeCallback(string sFileName, FileAttribute eAttributes, ref bool bContinue);

    public delegate void MessageCallback(string sFolderName);

    /// <summary>
    /// One USN record reduced to what path building needs: its own reference, its parent's
    /// reference, its name and whether it is a file rather than a directory.
    /// </summary>
    private sealed class FileRecord
    {
        public long FileReference;
        public long ParentReference;
        public string FileName;
        public bool IsFile;

        public FileRecord(long FileReference, long ParentReference, string FileName, bool IsFile)
        {
            this.FileReference = FileReference;
            this.ParentReference = ParentReference;
            this.FileName = FileName;
            this.IsFile = IsFile;
        }
    }

    /// <summary>
    /// Sequential layout keeps the fields in declared order when marshalled to native calls.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct IoStatusBlock
    {
        public int Status;
        public int Information;
    }

    /// <summary>
    /// Input to DeviceIoControl; StartReference advances after every batch while the USN bounds
    /// stay fixed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct UsnEnumRequest
    {
        public long StartReference;
        public long LowUsn;
        public long HighUsn;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ObjectAttributes
    {
        public int Length;
        public IntPtr RootDirectory;
        public IntPtr ObjectName;
        public int Attributes;
        public int SecurityDescriptor;
        public int SecurityQualityOfService;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeString
    {
        public short Length;
        public short MaximumLength;
        public IntPtr Buffer;
    }

    /// <summary>
    /// Filled from native memory by position with PtrToStructure, so field order and sizes must
    /// match the native record. FindAllFiles reads RecordLength, both references, FileAttributes
    /// and the name offset and length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct UsnRecord
    {
        public int RecordLength;
        public short MajorVersion;
        public short MinorVersion;
        public long FileReferenceNumber;
        public long ParentFileReferenceNumber;
        public long Usn;
        public long TimeStamp;
        public int Reason;
        public int SourceInfo;
        public int SecurityId;
        public FileAttribute FileAttributes;
        public short FileNameLength;
        public short FileNameOffset;
    }
}
