/*
 * Collects a description of the machine's hardware and operating system, mostly by querying WMI
 * classes through System.Management, and caches it as serialized bytes in the "hdata" registry
 * value. GetAllSystemDetails2 is the main entry point: it first tries the cached copy, and only
 * when that yields null does it gather fresh values through the helper getters and write them back
 * with SaveSystemDetails. Most getters read only the first WMI instance returned and fall back to
 * a default value, an empty string or a descriptive label when nothing can be read. The class
 * keeps no fields, so every call runs its queries again.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Management;

/// <summary>
/// Stateless reader: each getter opens its own WMI query, so callers that need a value more than
/// once should keep the result rather than call again.
/// </summary>
public sealed class HardwareInfoReader
{
    /// <summary>
    /// Numbers match the codes found in the ChassisTypes array of Win32_SystemEnclosure; code 1 has
    /// no member here, and GetChassisType returns Unknown (2) when nothing usable is found.
    /// </summary>
    internal enum ChassisType
    {
        Unknown = 2,
        Desktop = 3,
        LowProfileDesktop = 4,
        PizzaBox = 5,
        MiniTower = 6,
        Tower = 7,
        Portable = 8,
        Laptop = 9,
        Notebook = 10,
        Handheld = 11,
        DockingStation = 12,
        AllInOne = 13,
        SubNotebook = 14,
        SpaceSaving = 15,
        LunchBox = 16,
        MainSystemChassis = 17,
        ExpansionChassis = 18,
        SubChassis = 19,
        BusExpansionChassis = 20,
        PeripheralChassis = 21,
        StorageChassis = 22,
        RackMountChassis = 23,
        SealedCasePC = 24
    }

    public HardwareInfoReader()
    {
    }

    /// <summary>
    /// Returns the cached details when the registry holds a readable copy, otherwise builds, saves
    /// and returns a fresh one; returns null when there is no cache and gathering throws before the
    /// object is assigned, because the catch only logs.
    /// </summary>
    public TotalSecurityEngine.Utility.cHardwareDetails GetAllSystemDetails2()
    {
        TotalSecurityEngine.Utility.cHardwareDetails SystemInfo;

        TotalSecurityEngine.Utility.cHardwareDetails systemInfo = null;

        try
        {
            // A missing or corrupt cache gives null here, which is what sends control into the
            // fresh-gathering branch below.
            systemInfo = GetAllSystemDetailsFromRegistry();

            if (systemInfo == null)
            {
                var boardInfo = GetComputerModel();

                // Board placeholder texts are replaced by the localized "not available" string; a
                // null model from GetWmiValue throws here and ends in the catch, so the method
                // returns null.
                if (boardInfo.Equals("To Be Filled By O.E.M.", StringComparison.InvariantCultureIgnoreCase) || boardInfo.Equals("System Product Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    boardInfo = StringResources.GetString("IDS_NOTAVAILABLE");
                }

                SystemInfo = new TotalSecurityEngine.Utility.cHardwareDetails();
                SystemInfo.ComputerName = Environment.MachineName;
                SystemInfo.ProcessorName = GetProcessorName();
                SystemInfo.BoardMaker = GetBoardMaker();
                SystemInfo.BoardProductId = GetBoardProduct();
                SystemInfo.BoardDetails = boardInfo;
                SystemInfo.PhysicalMemory = GetPhysicalMemory(true);
                SystemInfo.CPUManuFacturer = GetCpuManufacturer();
                SystemInfo.SoundDevice = "";
                SystemInfo.GraphicsCardInfo = GetGraphicsCardInfo();
                SystemInfo.OS = RegionCatalog.GetOsName();
                SystemInfo.systemType = GetSystemTypeName();
                // Virtual-machine detection rests only on the model text, e.g. a model of "Virtual
                // Machine" gives true; once the model has been replaced by the not-available text,
                // the result depends on that text instead.
                SystemInfo.IsVirtualMachine = boardInfo.ToLower().Contains("virtual") ? true : false;
                SystemInfo.DisplayOS = OS_Info.GetFullOSName();
                SystemInfo.OSEdition = OS_Info.GetOsEdition();

                // The result is assigned only after every field is filled, so a failure in any
                // getter above leaves systemInfo null rather than half-built.
                systemInfo = SystemInfo;

                // Image Needs to updated
                systemInfo.sOsImage = GetOsFamilyCode(systemInfo.OS);
                // Persisting here means later calls take the cached branch; if saving throws, the
                // catch still lets the already gathered details be returned.
                SaveSystemDetails(systemInfo);
            }
            else
            {
                // Image Needs to updated
                systemInfo.sOsImage = GetOsFamilyCode(systemInfo.OS);
            }
        }
        catch (Exception ex)
        {
            // Swallowing the exception means callers must handle a null result instead of an
            // exception.
            RegionCatalog.Logger.LogError("GetAllSystemDetails()", ex);
        }

        TotalSecurityEngine.Utility.cHardwareDetails hwDetails = systemInfo;
        return hwDetails;
    }

    private string GetDefaultWallpaper()
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Sample_Pictures");
        string filePath = Path.Combine(path, @"img2.JPG");

        ProcessStartInfo psiProgram = new ProcessStartInfo();
        psiProgram.WorkingDirectory = path;
        psiProgram.FileName = Path.Combine("ms-photos://", filePath);

        string Program = psiProgram.FileName;

        return Program;
    }

    /// <summary>
    /// Case-insensitive substring test: any name containing "10", such as "Windows 10 Pro", returns
    /// "w", and anything else returns an empty string; a null argument throws, which
    /// GetAllSystemDetails2 catches.
    /// </summary>
    public string GetOsFamilyCode(string OsVersion)
    {
        string Image = "";  // use default or blank

        OsVersion = OsVersion.ToLower();

        if (OsVersion.Contains("10"))
            Image = "w";

        return Image;
    }

    /// <summary>
    /// Returns null both when the "hdata" value is absent and when deserialization fails; the
    /// failure is logged, and the caller then rebuilds and overwrites the value.
    /// </summary>
    public TotalSecurityEngine.Utility.cHardwareDetails GetAllSystemDetailsFromRegistry()
    {
        TotalSecurityEngine.Utility.cHardwareDetails SystemInfo = null;
        byte[] conf = RegionCatalog.GetRegistryValue<byte[]>("hdata", null);
        if (conf != null)
        {
            try
            {
                SystemInfo = (TotalSecurityEngine.Utility.cHardwareDetails)BinarySerializer.Deserialize(conf);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GetAllSystemDetailsFromReg()", ex);
            }
        }

        return SystemInfo;
    }

    /// <summary>
    /// Returns false only for a null argument; serialization or registry errors are not caught here
    /// and propagate to the caller.
    /// </summary>
    public bool SaveSystemDetails(TotalSecurityEngine.Utility.cHardwareDetails systemInfo)
    {
        bool ret = false;

        if (systemInfo == null)
        {
            return ret;
        }

        // Stored as a Binary registry value under the same "hdata" name that
        // GetAllSystemDetailsFromRegistry reads, so these two calls must keep the same name and
        // serializer.
        RegionCatalog.SetRegistryValue<byte[]>("hdata", BinarySerializer.Serialize(systemInfo), RegistryValueKind.Binary);

        ret = true;

        return ret;
    }

    /// <summary>
    /// Scans the enclosures in order and, within each, its ChassisTypes codes, returning the first
    /// code from 1 to 24; for example, codes {1, 3} return 1, which has no named member.
    /// </summary>
    internal ChassisType GetChassisType()
    {
        var scope = new ManagementClass("Win32_SystemEnclosure");

        foreach (ManagementObject obj in scope.GetInstances())
        {
            ushort[] chassisTypes = (ushort[])obj["ChassisTypes"];

            for (int i = 0; i < chassisTypes.Length; ++i)
            {
                ushort chassisType = chassisTypes[i];
                if (0 < chassisType && chassisType < 25)
                    return (ChassisType)chassisType;
            }
        }

        // Reached when no enclosure has an in-range code, or when there are no enclosures at all.
        return ChassisType.Unknown;
    }

    /// <summary>
    /// Maps the chassis to a display string equal to the member name; a value with no case, such as
    /// code 1, keeps the initial "Other".
    /// </summary>
    internal string GetSystemTypeName()
    {
        string systemType = "Other";
        switch (GetChassisType())
        {
            case ChassisType.Unknown:
                systemType = "Unknown";
                break;
            case ChassisType.Desktop:
                systemType = "Desktop";
                break;
            case ChassisType.LowProfileDesktop:
                systemType = "LowProfileDesktop";
                break;
            case ChassisType.PizzaBox:
                systemType = "PizzaBox";
                break;
            case ChassisType.MiniTower:
                systemType = "MiniTower";
                break;
            case ChassisType.Tower:
                systemType = "Tower";
                break;
            case ChassisType.Portable:
                systemType = "Portable";
                break;
            case ChassisType.Laptop:
                systemType = "Laptop";
                break;
            case ChassisType.Notebook:
                systemType = "Notebook";
                break;
            case ChassisType.Handheld:
                systemType = "Handheld";
                break;
            case ChassisType.DockingStation:
                systemType = "DockingStation";
                break;
            case ChassisType.AllInOne:
                systemType = "AllInOne";
                break;
            case ChassisType.SubNotebook:
                systemType = "SubNotebook";
                break;
            case ChassisType.SpaceSaving:
                systemType = "SpaceSaving";
                break;
            case ChassisType.LunchBox:
                systemType = "LunchBox";
                break;
            case ChassisType.MainSystemChassis:
                systemType = "MainSystemChassis";
                break;
            case ChassisType.ExpansionChassis:
                systemType = "ExpansionChassis";
                break;
            case ChassisType.SubChassis:
                systemType = "SubChassis";
                break;
            case ChassisType.BusExpansionChassis:
                systemType = "BusExpansionChassis";
                break;
            case ChassisType.PeripheralChassis:
                systemType = "PeripheralChassis";
                break;
            case ChassisType.StorageChassis:
                systemType = "StorageChassis";
                break;
            case ChassisType.RackMountChassis:
                systemType = "RackMountChassis";
                break;
            case ChassisType.SealedCasePC:
                systemType = "SealedCasePC";
                break;
        }

        return systemType;
    }

    /// <summary>
    /// Reads one property from the first instance of a WMI class and converts it to T; any failure,
    /// including conversion, is logged and yields default(T), e.g. null for string and 0 for int.
    /// </summary>
    internal T GetWmiValue<T>(string wmiPath, string paramToRead)
    {
        T info = default(T);
        ManagementClass mc = null;
        ManagementObjectCollection moC = null;

        try
        {
            mc = new ManagementClass(wmiPath);
            moC = mc.GetInstances();
            foreach (ManagementObject mo in moC)
            {
                // Convert.ChangeType returns null for a null value when T is string but throws for
                // value types, so a missing numeric property ends in the catch and gives 0.
                info = (T)Convert.ChangeType(mo.Properties[paramToRead].Value, typeof(T));
                // Only the first instance counts; on a machine with several processors or
                // adapters, the others are ignored.
                break;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetWMIObject()", ex);
        }
        finally
        {
            if (moC != null) moC.Dispose();
            if (mc != null) mc.Dispose();
        }
        return info;
    }

    internal string GetProcessorName()
    {
        // Get the processor name (including type and clock frequency) from Win32_processor class
        string CPUinfo = GetWmiValue<string>("win32_processor", "Name");
        return CPUinfo;
    }

    /// <summary>
    /// Joins the serial numbers of all logical disks with no separator; a disk without a serial
    /// adds nothing, because Convert.ToString(null) is empty, so "1A2B3C4D" plus a drive with no
    /// serial stays "1A2B3C4D".
    /// </summary>
    internal string GetVolumeSerialNumbers()
    {
        // We create a string that will get the drive Serial Numbers from
        // the Win32_LogicalDisk class.
        string drvSerial = "";

        // Create a ManagementClass object to query the Win32_LogicalDisk class
        ManagementClass mc = new ManagementClass("Win32_LogicalDisk");

        // Get the collection of objects from the Instances method
        ManagementObjectCollection moc = mc.GetInstances();

        // We will use For Each structure to list all the available hard drives.
        foreach (ManagementObject mo in moc)
        {
            // Add the serial no. returned by the Win32_LogicalDisk class.
            drvSerial += Convert.ToString(mo["VolumeSerialNumber"]);
        }

        return drvSerial;
    }

    /// <summary>
    /// Takes the MAC address of the first adapter with IP enabled and strips the colons, e.g.
    /// "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E"; returns an empty string when no adapter
    /// qualifies.
    /// </summary>
    public string GetMacAddress()
    {
        string macAddresses = String.Empty;

        ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
        ManagementObjectCollection moc = mc.GetInstances();

        macAddresses = String.Empty;
        foreach (ManagementObject mo in moc)
        {
            // Once an address is found, the loop keeps going only so that each remaining object
            // gets disposed.
            if (macAddresses == String.Empty)
            {
                if ((bool)mo["IPEnabled"] == true) macAddresses = mo["MacAddress"].ToString();
            }
            mo.Dispose();
        }
        macAddresses = macAddresses.Replace(":", "");

        return macAddresses;
    }

    internal string GetComputerModel()
    {
        // Fetch Computer Model
        string BoardInfo = GetWmiValue<string>("Win32_Computersystem", "model");
        return BoardInfo;
    }

    /// <summary>
    /// Board and BIOS getters share one pattern: the first instance whose property is non-null
    /// wins, a null property throws on ToString and is skipped by the empty catch, and a label
    /// string is returned when none succeed.
    /// </summary>
    internal string GetBoardMaker()
    {
        // Fetch Board Maker
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                var BoardMaker = share.GetPropertyValue("Manufacturer").ToString();
                return BoardMaker;
            }
            catch { }
        }

        // The fallback is a descriptive label rather than an empty string, so callers that test
        // for "no value" must compare against this text.
        return "Board Maker: Unknown";
    }

    internal string GetBoardProduct()
    {
        // Fetch Board Product Code
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                var BoardId = share.GetPropertyValue("Product").ToString();
                return BoardId;
            }
            catch { }
        }

        return "Product: Unknown";
    }

    internal string GetCdRomDrive()
    {
        // Fetch CD-ROM drive letter
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_CDROMDrive");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                String CD_ROMCode = share.GetPropertyValue("Drive").ToString();
                return CD_ROMCode;
            }
            catch { }
        }

        return "CD ROM Drive Letter: Unknown";
    }

    /// <summary>
    /// Same first-non-null pattern as the board getters, applied to Win32_BIOS; the fallback label
    /// is specific to this method.
    /// </summary>
    internal string GetBiosMaker()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                string BIOSMaker = share.GetPropertyValue("Manufacturer").ToString();
                return BIOSMaker;
            }
            catch { }
        }

        return "BIOS Maker: Unknown";
    }

    internal string GetBiosSerialNumber()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                string BIOSSerialNo = share.GetPropertyValue("SerialNumber").ToString();
                return BIOSSerialNo;
            }
            catch { }
        }

        return "BIOS Serial Number: Unknown";
    }

    internal string GetBiosCaption()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                string BIOSCaption = share.GetPropertyValue("Caption").ToString();
                return BIOSCaption;
            }
            catch { }
        }

        return "BIOS Caption: Unknown";
    }

    /// <summary>
    /// Returns the first account name that Win32_UserAccount lists, which is not necessarily the
    /// signed-in user.
    /// </summary>
    internal string GetUserAccountName()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_UserAccount");
        foreach (ManagementObject share in searcher.Get())
        {
            try
            {
                string UserAccountName = share.GetPropertyValue("Name").ToString();
                return UserAccountName;
            }
            catch { }
        }

        return "User Account Name: Unknown";
    }

    /// <summary>
    /// Sums Capacity over all memory modules; when ForceFaster is true the formatting is left to
    /// ScanUtils.FormatBytes, otherwise the total is given in GiB with two decimals, and an error
    /// yields an empty string.
    /// </summary>
    internal string GetPhysicalMemory(bool ForceFaster)
    {
        String result = String.Empty;

        try
        {
            ManagementScope scope = new ManagementScope();
            ObjectQuery query = new ObjectQuery("SELECT Capacity FROM Win32_PhysicalMemory");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection oCollection = searcher.Get();
            long capacity = 0;
            long totCapacity = 0;

            foreach (ManagementObject obj in oCollection)
            {
                capacity = Convert.ToInt64(obj["Capacity"]);
                totCapacity = totCapacity + capacity;
            }

            if (ForceFaster)
            {
                result = new ScanUtils().FormatBytes(totCapacity);
                return result;
            }
            // Example: two 8 GiB modules give 17179869184 bytes, and dividing by 1073741824 gives
            // 16, so the string is "16"; 6442450944 bytes gives "6".
            decimal physicalMemory = Math.Round((decimal)totCapacity / (1024 * 1024 * 1024), 2);    // 1GB
            result = Convert.ToString(physicalMemory);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("HardwareInfo|GetPhysicalMemory", ex);
        }
        return result;
    }

    /// <summary>
    /// Each loop pass overwrites the count, so with several memory arrays only the last one's
    /// MemoryDevices is returned; with none the result is "0".
    /// </summary>
    internal string GetMemorySlotCount()
    {
        ManagementScope oMs = new ManagementScope();
        ObjectQuery oQuery = new ObjectQuery("SELECT MemoryDevices FROM Win32_PhysicalMemoryArray");
        ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery);
        ManagementObjectCollection oCollection = oSearcher.Get();
        int nItemCount = 0;

        foreach (ManagementObject obj in oCollection)
        {
            nItemCount = Convert.ToInt32(obj["MemoryDevices"]);
        }

        string memry = nItemCount.ToString();
        return memry;
    }

    internal string GetCpuManufacturer()
    {
        string CPUManuFacturer = GetWmiValue<string>("Win32_Processor", "Manufacturer");
        return CPUManuFacturer;
    }

    /// <summary>
    /// Clock speed of the first processor in MHz as WMI reports it; 0 when the read fails, because
    /// GetWmiValue returns default(int).
    /// </summary>
    internal int GetCpuClockSpeed()
    {
        int speed = GetWmiValue<int>("Win32_Processor", "CurrentClockSpeed");
        return speed;
    }

    /// <summary>
    /// Returns the first gateway of the first IP-enabled adapter that has one; adapters with a null
    /// or empty DefaultIPGateway array are skipped, and an empty string means none was found.
    /// </summary>
    internal string GetDefaultGateway()
    {
        string defgateway = String.Empty;

        ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
        ManagementObjectCollection moc = mc.GetInstances();

        defgateway = String.Empty;
        foreach (ManagementObject mo in moc)
        {
            if (defgateway == String.Empty)
            {
                // Check if Default Gateway is not empty.
                if ((bool)mo["IPEnabled"] == true)
                {
                    string[] gateways = mo["DefaultIPGateway"] as string[];
                    if (gateways != null && gateways.Length > 0) defgateway = gateways[0];
                }
            }
            mo.Dispose();
        }

        // to remove ":" seperator
        defgateway = defgateway.Replace(":", "");

        return defgateway;
    }

    /// <summary>
    /// Scales the first processor's CurrentClockSpeed by 0.001, e.g. 3400 gives 3.4; returns null
    /// when there is no processor instance, and the unboxing cast throws if the property is null.
    /// </summary>
    internal double? GetCpuClockSpeedMhz()
    {
        double? clockSpeed = null;
        using (var processorInformationClass = new ManagementClass("Win32_Processor"))
        {
            foreach (ManagementObject processorInformation in processorInformationClass.GetInstances())
            {
                clockSpeed = 0.001 * (uint)processorInformation.Properties["CurrentClockSpeed"].Value;
                break;
            }
        }

        return clockSpeed;
    }

    internal string GetSoundDeviceName()
    {
        string SoundDevice = GetWmiValue<string>("Win32_SoundDevice", "Name");
        return SoundDevice;
    }

    public string GetGraphicsCardInfo()
    {
        string VideoGraphicsInfo = GetWmiValue<string>("Win32_VideoController", "Description");
        return VideoGraphicsInfo;
    }

    /// <summary>
    /// Builds one row per logical disk, with sizes converted from bytes to whole megabytes; WMI
    /// errors are not caught and reach the caller.
    /// </summary>
    public static DataTable GetLogicalDiskTable()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("caption", typeof(String));
        dt.Columns.Add("File_System", typeof(String));
        dt.Columns.Add("Total_Size", typeof(String));
        dt.Columns.Add("Free_Space", typeof(String));
        dt.Columns.Add("Volume_Name", typeof(String));

        dt.Rows.Clear();

        ManagementClass mc = new ManagementClass("Win32_LogicalDisk");
        ManagementObjectCollection moc = mc.GetInstances();

        foreach (ManagementObject mo in moc)
        {
            long totalSize = 0;
            long totalFreeSpace = 0;
            // A null Size or FreeSpace, as on an empty optical drive, converts to 0, so the row
            // shows "0 MB".
            totalSize = Convert.ToInt64(mo.Properties["Size"].Value);
            totalSize = totalSize / 1024 / 1024;
            totalFreeSpace = Convert.ToInt64(mo.Properties["FreeSpace"].Value);
            totalFreeSpace = totalFreeSpace / 1024 / 1024;

            // Example: a Size of 500107862016 bytes divided twice by 1024 with integer division
            // gives 476940, stored as "476940 MB".
            dt.Rows.Add(mo.Properties["caption"].Value.ToString(), Convert.ToString(mo.Properties["FileSystem"].Value), totalSize + " MB", totalFreeSpace + " MB", Convert.ToString(mo.Properties["VolumeName"].Value));
        }
        return dt;
    }

    /// <summary>
    /// Lists the distinct account names that services run under, lowercased and with any domain
    /// prefix removed; an error is logged and returns whatever was collected before it.
    /// </summary>
    public List<string> GetServiceAccountUsers()
    {
        List<string> users = new List<string>();

        try
        {
            var mo = new ManagementObjectSearcher("SELECT StartName FROM win32_service");
            var moc = mo.Get();

            foreach (ManagementObject mgtObj in moc.Cast<ManagementObject>().Distinct())
            {
                if (mgtObj.GetPropertyValue("StartName") != null)
                {
                    users.Add(mgtObj.GetPropertyValue("StartName").ToString().ToLower());
                }
            }

            // Keeps the text after the first backslash, e.g. "NT AUTHORITY\LocalService" becomes
            // "localservice" while "localsystem" stays as is; Distinct then merges names that
            // matched only after the prefix was cut.
            users = users.Select(n => n.Contains(@"\") ? n.Substring(n.IndexOf(@"\") + 1) : n).Distinct().ToList();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("HardwareInfo|GetAllServiceUsers|", ex);
        }

        return users;
    }

    public int GetWindowsBitness()
    {
        // Returns 64 only when both SysWOW64 and System32 are found, 32 when only System32 is
        // found, and 0 otherwise; directory names are compared without regard to case.
        var is64Bit = Directory.GetDirectories(Environment.GetEnvironmentVariable("SystemRoot")).Where(n => n.Equals(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "SysWOW64"), StringComparison.OrdinalIgnoreCase)).Count() > 0;
        // Both checks list the SystemRoot folder and compare full paths, so they depend on
        // SystemRoot being set in the process environment.
        var is32Bit = Directory.GetDirectories(Environment.GetEnvironmentVariable("SystemRoot")).Where(n => n.Equals(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32"), StringComparison.OrdinalIgnoreCase)).Count() > 0;

        var retNum = 0;

        if (is32Bit)
        {
            retNum = 32;
            if (is64Bit)
            {
                retNum = 64;
            }
        }
        return retNum;
    }
}
