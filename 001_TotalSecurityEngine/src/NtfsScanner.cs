/*
 * Enumerates a volume's file records through DeviceIoControl on a raw volume handle, reading 64
 * KiB batches of UsnRecord headers with their names. It then rebuilds each entry's full lowercase
 * path by following parent reference numbers, and fills a caller-supplied map from directory path
 * to the lowercase names of the files directly in it. The volume handle and unmanaged buffer are
 * instance fields shared between EnumerateNtfsPaths and Release, so one instance runs one
 * enumeration at a time. CancelRequested can be set during a run to stop it early.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public sealed class NtfsScanner
{
    public delegate void EntryFoundHandler(string path, long reference);

    public delegate void EntryFilter(string path, FileAttribute attributes, ref bool include);

    public delegate void PathHandler(string path);

    /// <summary>
    /// One record kept from the enumeration, keyed in EnumerateNtfsPaths by its own reference
    /// number; ParentFileReferenceNumber links it to its directory's entry when paths are rebuilt.
    /// </summary>
    private sealed class FileEntry
    {
        public long FileReferenceNumber;
        public long ParentFileReferenceNumber;
        public string Name;
        public bool IsFile;

        public FileEntry(long fileReferenceNumber, long parentFileReferenceNumber, string name, bool isFile)
        {
            FileReferenceNumber = fileReferenceNumber;
            ParentFileReferenceNumber = parentFileReferenceNumber;
            Name = name;
            IsFile = isFile;
        }
    }

    private struct IoStatusBlock
    {
        public int Status;
        public int Information;
    }

    private struct EnumDataInput
    {
        public long StartReference;
        public long LowUsn;
        public long HighUsn;
    }

    /// <summary>
    /// Header copied from each record in the output buffer; the name is not part of the struct and
    /// is read separately, FileNameOffset bytes from the record's start and FileNameLength bytes
    /// long.
    /// </summary>
    private struct UsnRecord
    {
        public int RecordLength;
        public short RecordMajorVersion;
        public short RecordMinorVersion;
        /// <summary>
        /// self record number
        /// </summary>
        public long FileReferenceNumber;
        /// <summary>
        /// parent record number
        /// </summary>
        public long ParentFileReferenceNumber;
        public long Usn;
        public long Timestamp;
        public int Reason;
        public int SourceInfo;
        public int SecurityId;
        public FileAttribute FileAttributes;
        public short FileNameLength;
        public short FileNameOffset;
    }

    private struct ObjectAttributes
    {
        public int Length;
        public IntPtr RootDirectory;
        public IntPtr ObjectName;
        public int Attributes;
        public int SecurityDescriptor;
        public int SecurityQualityOfService;
    }

    private struct VolumeInfo
    {
        public short MajorVersion;
        public short MinorVersion;
        public IntPtr Context;
    }

    [DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr CreateFile(string lpFileName, int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

    [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, ref EnumDataInput InBuffer, int nInBufferSize, IntPtr OutBuffer, int nOutBufferSize, ref int pBytesReturned, IntPtr pOverlapped);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Auto)]
    private static extern int CloseHandle(IntPtr hObject);

    [DllImport("ntdll.dll", EntryPoint = "NtCreateFile", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Auto)]
    private static extern int NtCreateFile(ref IntPtr fileHandle, int desiredAccess, ref ObjectAttributes objectAttributes, ref IoStatusBlock ioStatusBlock, int allocationSize, int fileAttributes, int shareAccess, int createDisposition, int createOptions, int eaBuffer, int eaLength);

    /// <summary>
    /// Checked before each DeviceIoControl call, before each record and before each path rebuild;
    /// once set, no further keys or names are added to the caller's map.
    /// </summary>
    internal bool CancelRequested;
    /// <summary>
    /// These three are shared with Release; a non-zero buffer marks an enumeration that has not yet
    /// been released.
    /// </summary>
    private IntPtr volumeHandle;
    private IntPtr buffer;
    private int bufferSize;
    private string volumeName;

    /// <summary>
    /// NtQueryInformationFile
    /// </summary>
    [DllImport("ntdll.dll", EntryPoint = "NtQueryInformationFile", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Auto)]
    private static extern int NtQueryInformationFile(IntPtr fileHandle, ref IoStatusBlock ioStatusBlock, IntPtr fileInformation, int length, int fileInformationClass);


    /// <summary>
    /// Stores drive in volumeName and opens it with a StringTable prefix; an exception is logged
    /// and a zero handle returned, while a CreateFile failure yields -1, the value the caller
    /// checks for.
    /// </summary>
    private IntPtr OpenVolume(string drive)
    {
        IntPtr handle = new IntPtr();
        try
        {
            volumeName = drive;
            // 「CreateFile」でボリュームに対するハンドルを取得する。
            // 「DesiredAccess」には「GenericRead（値:-2147483648）」
            handle = CreateFile(StringTable.GetString2(1544479096) + drive, int.MinValue, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544480685), ex);
        }

        return handle;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void Release()
    {
        // Closes the volume handle and frees the unmanaged buffer; afterwards volumeHandle holds
        // -1 and buffer holds zero.
        try
        {
            if (volumeHandle != IntPtr.Zero)
            {
                CloseHandle(volumeHandle);
                volumeHandle = new IntPtr(-1);
            }

            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                // Zeroing buffer is what lets a later EnumerateNtfsPaths call pass its in-progress
                // check.
                buffer = IntPtr.Zero;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544480723), ex);
        }
    }

    /// <summary>
    /// Fills directories in place: a key that already exists gets names appended to its list rather
    /// than replaced, and a directory with no files gets an empty list.
    /// </summary>
    public void EnumerateNtfsPaths(string drive, ref Dictionary<string, List<string>> directories)
    {
        string path;
        // Becomes true only after this call allocates the buffer, so a call refused by the
        // in-progress check does not release resources owned by another call.
        bool ownsBuffer = false;
        Dictionary<long, FileEntry> entries = null;
        try
        {
            try
            {
                int bytesReturned = 0;
                int bytesRead = 0;
                bool isFile = false;
                UsnRecord record = default(UsnRecord);
                EnumDataInput enumData = default(EnumDataInput);
                entries = new Dictionary<long, FileEntry>();

                // Returning here leaves ownsBuffer false, so the finally block leaves the earlier
                // call's handle and buffer alone.
                if (buffer != IntPtr.Zero)
                {
                    RegionCatalog.Logger.LogError(StringTable.GetString2(1544480757), new object[0]);
                    return;
                }

                bufferSize = 65536;
                buffer = Marshal.AllocHGlobal(bufferSize);
                ownsBuffer = true;
                // Trailing backslashes are removed before drive is passed to OpenVolume and used
                // as the prefix of every rebuilt path.
                drive = drive.TrimEnd(new char[] { '\\' });

                // ボリュームのハンドルを取得
                volumeHandle = OpenVolume(drive);
                // Only -1 counts as failure here; because ownsBuffer is already true, the finally
                // block runs Release as well.
                if (volumeHandle == new IntPtr(-1))
                {
                    RegionCatalog.Logger.LogError(StringTable.GetString2(1544479787), new object[0]);
                    Release();
                    return;
                }

                // MFT検索開始
                // (MFTの列挙開始ファイル参照番号)：0
                // (取得ファイル名の最小エントリ)：0（最小値0固定）
                // (取得ファイル名の最大エントリ)：MaxLong（64ビット符号付整数型にとり得る最大値）
                enumData.StartReference = 0L;
                enumData.LowUsn = 0L;
                enumData.HighUsn = long.MaxValue;
                // Each call fills the buffer with an 8-byte value followed by packed records; that
                // value becomes the next StartReference, so each request resumes after the last
                // batch. The loop ends when a call fails or a batch holds nothing past those 8
                // bytes.
                do
                {
                    if (CancelRequested || !DeviceIoControl(volumeHandle, 590003, ref enumData, Marshal.SizeOf(enumData), buffer, bufferSize, ref bytesReturned, IntPtr.Zero))
                    {
                        break;
                    }

                    // bytesRead keeps this batch's size for the do-while test, because the inner
                    // loop counts bytesReturned down.
                    bytesRead = bytesReturned;
                    IntPtr recordPointer = new IntPtr(buffer.ToInt64() + 8);
                    // Walks records by RecordLength; with 200 bytes returned and two 96-byte
                    // records, the pointer moves from offset 8 to 104 to 200 while the remaining
                    // count goes 200, 104, 8, ending the loop.
                    while (bytesReturned > 8)
                    {
                        try
                        {
                            if (CancelRequested)
                            {
                                break;
                            }

                            record = (UsnRecord)Marshal.PtrToStructure(recordPointer, record.GetType());
                            // FileNameLength is in bytes, so it is halved to get the UTF-16
                            // character count; 24 bytes gives a 12-character name.
                            string name = Marshal.PtrToStringUni(new IntPtr(recordPointer.ToInt64() + record.FileNameOffset), record.FileNameLength / 2);
                            isFile = !((record.FileAttributes & FileAttribute.Directory) == FileAttribute.Directory);
                            // Add throws on a duplicate reference number; the catch logs it and
                            // still advances by RecordLength, so the entry seen first is kept.
                            entries.Add(record.FileReferenceNumber, new FileEntry(record.FileReferenceNumber, record.ParentFileReferenceNumber, name, isFile));
                            recordPointer = new IntPtr(recordPointer.ToInt64() + record.RecordLength);
                            bytesReturned -= record.RecordLength;
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError(StringTable.GetString2(1544479852), ex);
                            // A RecordLength of zero or less cannot move the pointer forward, so
                            // the walk of this batch stops rather than looping in place.
                            if (record.RecordLength <= 0)
                            {
                                break;
                            }

                            recordPointer = new IntPtr(recordPointer.ToInt64() + record.RecordLength);
                            bytesReturned -= record.RecordLength;
                        }
                    }

                    enumData.StartReference = Marshal.ReadInt64(buffer, 0);
                } while (bytesRead > 8);

                // Paths are rebuilt only after all batches are read, so that parents listed in
                // later batches are already in entries.
                foreach (FileEntry entry in entries.Values)
                {
                    try
                    {
                        if (CancelRequested)
                        {
                            break;
                        }

                        if (entry.IsFile)
                        {
                            string filePath = entry.Name;
                            FileEntry parent = entry;
                            // Prepends each ancestor's name with the StringTable separator until a
                            // parent reference has no entry; a.txt under b under c becomes c,
                            // separator, b, separator, a.txt.
                            while (entries.TryGetValue(parent.ParentFileReferenceNumber, out parent))
                            {
                                filePath = parent.Name + StringTable.GetString2(1544442990) + filePath;
                            }

                            // The whole path, drive included, is lowercased, so keys do not depend
                            // on the case stored on disk.
                            filePath = (drive + StringTable.GetString2(1544442990) + filePath).ToLower();
                            // The directory is everything before the last separator; for a file
                            // with no recorded parent this is the lowercased drive alone.
                            string directory = filePath.Substring(0, filePath.LastIndexOf(StringTable.GetString2(1544442990)));
                            // When the directory ends with this StringTable suffix, the separator
                            // is appended, matching the key the directory branch below builds for
                            // the same path.
                            if (directory.EndsWith(StringTable.GetString2(1544479906)))
                            {
                                directory += StringTable.GetString2(1544442990);
                            }

                            // The file's lowercase name is added to its directory's list, and the
                            // list is created on first use.
                            if (directories.ContainsKey(directory))
                                directories[directory].Add(entry.Name.ToLower());
                            else
                            {
                                List<string> names = new List<string>();
                                names.Add(entry.Name.ToLower());
                                directories.Add(directory, names);
                            }
                        }
                        else
                        {
                            // Directories rebuild their full path the same way and only make sure
                            // a key exists, so directories without files still appear.
                            path = entry.Name;
                            FileEntry parent = entry;
                            while (entries.TryGetValue(parent.ParentFileReferenceNumber, out parent))
                            {
                                path = parent.Name + StringTable.GetString2(1544442990) + path;
                            }

                            path = (drive + StringTable.GetString2(1544442990) + path).ToLower();
                            if (path.EndsWith(StringTable.GetString2(1544479906)))
                            {
                                path += StringTable.GetString2(1544442990);
                            }

                            if (!directories.ContainsKey(path))
                                directories.Add(path, new List<string>());
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one entry is logged, and the remaining entries are still
                        // processed.
                        RegionCatalog.Logger.LogError(StringTable.GetString2(1544479914), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-record and per-entry handlers end the enumeration, but
                // whatever was already added to directories stays.
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544479966), ex);
            }
        }
        finally
        {
            entries = null;
            // Runs on every exit of a call that allocated the buffer, including cancellation and
            // errors, so the handle is closed and the buffer freed.
            if (ownsBuffer)
            {
                Release();
            }
        }
    }
}
