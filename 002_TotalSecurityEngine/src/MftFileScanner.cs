/*
 * Lists every file and folder on an NTFS volume by asking the volume for its USN records through
 * DeviceIoControl, then turns them into a map from lowercase folder path to lowercase file names.
 * FindAllFiles opens the volume and fills a 64 KiB unmanaged buffer page by page, collecting
 * FileEntry objects keyed by reference number. It then rebuilds each full path by walking parent
 * references. The volume handle and buffer live in fields, so a scan in progress blocks a second
 * one on the same instance. CleanupObjects releases both. CancelRequested is polled in every loop
 * and stops a scan early.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

public sealed class MftFileScanner
{
    /// <summary>
    /// Control code handed to DeviceIoControl to read a page of USN records starting at
    /// MftEnumData.StartReference.
    /// </summary>
    private const int FsctlEnumUsnData = 590003;

    private IntPtr volumeHandle;
    /// <summary>
    /// A non-zero value marks a scan in progress; FindAllFiles refuses to start while it is set.
    /// </summary>
    private IntPtr buffer;
    private int bufferSize;
    private string volumeName;

    [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool DeviceIoControl(IntPtr device, int controlCode, ref MftEnumData inBuffer, int inBufferSize, IntPtr outBuffer, int outBufferSize, ref int bytesReturned, IntPtr overlapped);

    [DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr CreateFile(string fileName, int desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int CloseHandle(IntPtr handle);

    [DllImport("ntdll.dll", EntryPoint = "NtCreateFile", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int NtCreateFile(ref IntPtr fileHandle, int desiredAccess, ref ObjectAttributes objectAttributes, ref IoStatusBlock ioStatusBlock, int allocationSize, int fileAttributes, int shareAccess, int createDisposition, int createOptions, int eaBuffer, int eaLength);

    [DllImport("ntdll.dll", EntryPoint = "NtQueryInformationFile", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int NtQueryInformationFile(IntPtr fileHandle, ref IoStatusBlock ioStatusBlock, IntPtr fileInformation, int length, int fileInformationClass);

    /// <summary>
    /// Read, not written, by this class: setting it makes the record loops and the path-building
    /// loop break, leaving the folders map only partly filled.
    /// </summary>
    internal bool CancelRequested = false;

    public MftFileScanner()
    {
    }

    /// <summary>
    /// Turns "C:" into the device path "\\.\C:". A failed CreateFile returns -1, which FindAllFiles
    /// checks; an exception leaves the default zero handle.
    /// </summary>
    private IntPtr OpenVolume(string volume)
    {
        IntPtr handle = default(IntPtr);
        try
        {
            volumeName = volume;
            handle = CreateFile("\\\\.\\" + volume, int.MinValue, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMFTFileScanner|OpenVolume|", ex);
        }
        return handle;
    }

    private void CleanupObjects()
    {
        try
        {
            if (volumeHandle != IntPtr.Zero)
            {
                CloseHandle(volumeHandle);
                // The handle is reset to -1 rather than zero.
                volumeHandle = (IntPtr)(-1);
            }
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                // Zeroing the buffer lets a later FindAllFiles call allocate again.
                buffer = IntPtr.Zero;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMFTFileScanner|CleanupObjects|", ex);
        }
    }

    /// <summary>
    /// Results are added to the caller's existing map; nothing is removed. A folder already present
    /// gets further names appended.
    /// </summary>
    public void FindAllFiles(string volume, ref Dictionary<string, List<string>> folders)
    {
        Dictionary<long, FileEntry> entries = null;
        bool ownsBuffer = false;
        try
        {
            try
            {
                int bytesReturned = 0;
                int lastBytesReturned = 0;
                UsnRecord record = default(UsnRecord);
                MftEnumData enumData = default(MftEnumData);
                entries = new Dictionary<long, FileEntry>();

                if (buffer != IntPtr.Zero)
                {
                    // The buffer belongs to another scan; returning with ownsBuffer still false
                    // keeps the finally block from freeing it.
                    RegionCatalog.Logger.LogInfo("cMFTFileScanner|FindAllFiles|invalid buffer", new object[0]);
                    return;
                }

                bufferSize = 65536;
                buffer = Marshal.AllocHGlobal(bufferSize);
                ownsBuffer = true;
                // Trailing backslashes are removed, so "C:\" becomes "C:". That form suits both
                // the device path and the single-separator joins below.
                volume = volume.TrimEnd(new char[] { '\\' });
                volumeHandle = OpenVolume(volume);
                if (volumeHandle == (IntPtr)(-1))
                {
                    RegionCatalog.Logger.LogInfo("cMFTFileScanner|FindAllFiles|Couldn't open handle to the volume.", new object[0]);
                    CleanupObjects();
                    return;
                }

                // Start at reference 0 with the widest USN range, 0 to long.MaxValue, so every
                // record is asked for.
                enumData.StartReference = 0L;
                enumData.LowUsn = 0L;
                enumData.HighUsn = long.MaxValue;
                do
                {
                    if (CancelRequested)
                    {
                        break;
                    }
                    // A failing call ends the outer loop, whether from an error or from having no
                    // more data.
                    if (!DeviceIoControl(volumeHandle, FsctlEnumUsnData, ref enumData, Marshal.SizeOf(typeof(MftEnumData)), buffer, bufferSize, ref bytesReturned, IntPtr.Zero))
                    {
                        break;
                    }

                    // bytesReturned is counted down while parsing, so the page size is kept here
                    // for the loop condition.
                    lastBytesReturned = bytesReturned;
                    // The first 8 bytes of each page hold the reference to resume from; records
                    // follow them.
                    IntPtr recordPointer = IntPtr.Add(buffer, 8);
                    // Example: a page of 8 + 96 + 96 = 200 bytes drops to 104, then to 8, and the
                    // loop stops.
                    while (bytesReturned > 8)
                    {
                        try
                        {
                            if (CancelRequested)
                            {
                                break;
                            }
                            record = (UsnRecord)Marshal.PtrToStructure(recordPointer, typeof(UsnRecord));
                            // FileNameLength counts bytes of UTF-16 text, so 16 bytes give 8
                            // characters. The name starts FileNameOffset bytes past the record
                            // start.
                            string name = Marshal.PtrToStringUni(IntPtr.Add(recordPointer, record.FileNameOffset), record.FileNameLength / 2);
                            bool isDirectory = (record.FileAttributes & FileAttribute.Directory) == FileAttribute.Directory;
                            // Add throws on a repeated reference number; the catch logs it and
                            // moves on to the next record.
                            entries.Add(record.FileReferenceNumber, new FileEntry(record.FileReferenceNumber, record.ParentFileReferenceNumber, name, isDirectory));
                            recordPointer = IntPtr.Add(recordPointer, record.RecordLength);
                            bytesReturned -= record.RecordLength;
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError("cMFTFileScanner|FindAllFiles|in while loop|", ex);
                            // A record length of zero or less would never move the pointer, so
                            // parsing of this page stops.
                            if (record.RecordLength <= 0)
                            {
                                break;
                            }
                            recordPointer = IntPtr.Add(recordPointer, record.RecordLength);
                            bytesReturned -= record.RecordLength;
                        }
                    }
                    // The next request resumes from the reference the driver put in the page
                    // header.
                    enumData.StartReference = Marshal.ReadInt64(buffer, 0);
                } while (lastBytesReturned > 8);

                // Second phase: all records are in memory, so every parent can now be looked up
                // regardless of order.
                foreach (FileEntry entry in entries.Values)
                {
                    try
                    {
                        if (CancelRequested)
                        {
                            break;
                        }

                        string fullPath = entry.Name;
                        FileEntry current = entry;
                        while (entries.TryGetValue(current.ParentReference, out current))
                        {
                            fullPath = current.Name + "\\" + fullPath;
                        }
                        fullPath = (volume + "\\" + fullPath).ToLower();

                        if (!entry.IsDirectory)
                        {
                            string directory = fullPath.Substring(0, fullPath.LastIndexOf("\\"));
                            if (directory.EndsWith(":"))
                            {
                                directory += "\\";
                            }
                            if (folders.ContainsKey(directory))
                            {
                                // Names are appended without a duplicate check.
                                folders[directory].Add(entry.Name.ToLower());
                            }
                            else
                            {
                                List<string> names = new List<string>();
                                names.Add(entry.Name.ToLower());
                                folders.Add(directory, names);
                            }
                        }
                        else
                        {
                            if (fullPath.EndsWith(":"))
                            {
                                fullPath += "\\";
                            }
                            // A directory gets an empty list only if absent, so it shares a key
                            // with files already or later filed under it.
                            if (!folders.ContainsKey(fullPath))
                            {
                                folders.Add(fullPath, new List<string>());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("cMFTFileScanner|FindAllFiles|in foreach loop|", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("cMFTFileScanner|FindAllFiles|", ex);
            }
        }
        finally
        {
            entries = null;
            // Only the call that allocated the buffer releases it, so a second call does not free
            // the running scan's buffer.
            if (ownsBuffer)
            {
                CleanupObjects();
            }
        }
    }

    /// <summary>
    /// One parsed USN record: its own reference, its parent's reference, its bare name, and whether
    /// it is a directory.
    /// </summary>
    private sealed class FileEntry
    {
        public long FileReference;
        public long ParentReference;
        public string Name;
        public bool IsDirectory;

        public FileEntry(long fileReference, long parentReference, string name, bool isDirectory)
        {
            FileReference = fileReference;
            ParentReference = parentReference;
            Name = name;
            IsDirectory = isDirectory;
        }
    }

    public delegate void FileFoundCallback(string path, long size);

    private struct IoStatusBlock
    {
        public int Status;
        public int Information;
    }

    /// <summary>
    /// Input to DeviceIoControl, passed by reference. StartReference is rewritten after each page
    /// to continue the enumeration.
    /// </summary>
    private struct MftEnumData
    {
        public long StartReference;
        public long LowUsn;
        public long HighUsn;
    }

    public delegate void DirectoryFilterHandler(string path, FileAttribute attributes, ref bool skip);

    private struct ObjectAttributes
    {
        public int Length;
        public IntPtr RootDirectory;
        public IntPtr ObjectName;
        public int Attributes;
        public int SecurityDescriptor;
        public int SecurityQualityOfService;
    }

    public delegate void PathCallback(string path);

    private struct VolumeInfoHeader
    {
        public short MajorVersion;
        public short MinorVersion;
        public IntPtr Context;
    }

    /// <summary>
    /// Fixed header of a USN record as read by Marshal.PtrToStructure. The variable-length name
    /// lies outside it, at FileNameOffset. RecordLength spans the whole record, so it is the step
    /// to the next one.
    /// </summary>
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
