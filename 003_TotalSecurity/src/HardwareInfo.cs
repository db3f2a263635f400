using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using TotalSecurityEngine.Utility;

/// <summary>
/// Reads hardware and OS details through WMI. GetAllSystemDetails2 caches them in the registry
/// value "hdata".
/// </summary>
public sealed class HardwareInfo
{
    public HardwareInfo() { }

    /// <summary>
    /// Registry first. WMI is queried and the result saved only when the cached value is missing or
    /// can't be deserialized. An exception while building leaves hd null, because the object
    /// initializer assigns only after every getter returns.
    /// </summary>
    public cHardwareDetails GetAllSystemDetails2()
    {
        cHardwareDetails hd = null;
        try
        {
            hd = GetAllSystemDetailsFromReg2();
            if (hd == null)
            {
                // Firmware placeholder model strings become the localized not-available text. A
                // missing model counts as empty text.
                string sbd = GetComputerModel() ?? string.Empty;
                if (sbd.Equals("To Be Filled By O.E.M.", StringComparison.InvariantCultureIgnoreCase) || sbd.Equals("System Product Name", StringComparison.InvariantCultureIgnoreCase))
                    sbd = StringResources.GetString("IDS_NOTAVAILABLE");
                // IsVirtualMachine is tested on the already replaced text, so a placeholder model
                // never counts as virtual. "VMware Virtual Platform" gives true.
                hd = new cHardwareDetails()
                {
                    ComputerName = Environment.MachineName,
                    ProcessorName = GetProcessorName(),
                    BoardMaker = GetBoardMaker(),
                    BoardProductId = GetBoardProduct(),
                    BoardDetails = sbd,
                    PhysicalMemory = GetPhysicalMemory(true),
                    CPUManuFacturer = GetProcessorManufacturer(),
                    SoundDevice = "",
                    GraphicsCardInfo = GetGraphicsCardInfo(),
                    OS = RegionCatalog.GetOsName(),
                    systemType = GetChassisTypeName(),
                    IsVirtualMachine = sbd.ToLower().Contains("virtual"),
                    DisplayOS = OS_Info.GetFullOSName(),
                    OSEdition = OS_Info.GetOsEdition(),
                };
                // sOsImage is recomputed on both paths, so its cached value is never used.
                hd.sOsImage = GetOsImage(hd.OS);

                // Once saved, later calls return the cached details, so hardware changes show only
                // after "hdata" is removed.
                SaveSystemDetails(hd);
            }
            else
            {
                hd.sOsImage = GetOsImage(hd.OS);
            }
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("GetAllSystemDetails()", e);
        }
        return hd;
    }

    public string GetOsImage(string psOsType)
    {
        string osImageName = "";
        // psOsType must be non-null. Any text containing "10" gives "w", e.g. "Windows 10 Pro"
        // gives "w", and everything else gives "".
        psOsType = psOsType.ToLower();
        if (psOsType.Contains("10"))
            osImageName = "w";

        return osImageName;
    }

    /// <summary>
    /// Function to extract the system details saved in regsitry by the client. Retrieves the data from registry only
    /// for first time execution.
    /// </summary>
    /// <returns>Returns cHardwareDetails structure with hardware details.</returns>
    public cHardwareDetails GetAllSystemDetailsFromReg2()
    {
        cHardwareDetails hd = null;
        // A missing value yields null, so the caller rebuilds from WMI.
        byte[] mbarr = RegionCatalog.GetRegistryValue<byte[]>("hdata", null);
        if (mbarr != null)
        {
            try
            {
                // A deserialization failure or a stored object of another type is caught, logged
                // and treated as no cache.
                hd = (cHardwareDetails)BinarySerializer.Deserialize(mbarr);
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("GetAllSystemDetailsFromReg()", e);
            }
        }
        return hd;
    }

    /// <summary>
    /// To write system details to registry.
    /// </summary>
    /// <param name="hd">cHardwareDetails structure which contains the hardware details for the client system.</param>
    /// <returns>Returns true if registry write is successful otherwise false.</returns>
    public bool SaveSystemDetails(cHardwareDetails hd)
    {
        bool bRetVal = false;
        // A null argument writes nothing and returns false.
        if (hd != null)
        {
            RegionCatalog.SetRegistryValue<byte[]>("hdata",
                                                   BinarySerializer.Serialize(hd),
                                                   RegistryValueKind.Binary);
            bRetVal = true;
        }
        return bRetVal;
    }

    /// <summary>
    /// Function to calculate the system type, laptop/notebook or desktop by using WMI calls.
    /// </summary>
    /// <returns>returns the system enclosure value from system data from WMI</returns>
    internal ChassisType GetChassisType()
    {
        ManagementClass systemEnclosure = new ManagementClass("Win32_SystemEnclosure");
        foreach (ManagementObject obj in systemEnclosure.GetInstances())
        {
            // ChassisTypes is an array. The first entry in 1..24 wins, so the cast always lands on
            // a defined ChassisType member, and out-of-range values fall through to Unknown.
            var chassisTypes = (UInt16[])(obj["ChassisTypes"]);
            foreach (var chassisType in chassisTypes)
            {
                if (chassisType > 0 && chassisType < 25)
                {
                    return (ChassisType)chassisType;
                }
            }
        }
        return ChassisType.Unknown;
    }

    /// <summary>
    /// To calculate the type of the system like desktop, laptop , notebook etc.
    /// </summary>
    /// <returns>Returns the type of the system.</returns>
    internal string GetChassisTypeName()
    {
        // "Other" also covers ChassisType.Other (1), which has no case of its own.
        string retunVal = "Other";
        switch (GetChassisType())
        {
            case ChassisType.Unknown: retunVal = "Unknown"; break;
            case ChassisType.Desktop: retunVal = "Desktop"; break;
            case ChassisType.LowProfileDesktop: retunVal = "LowProfileDesktop"; break;
            case ChassisType.PizzaBox: retunVal = "PizzaBox"; break;
            case ChassisType.MiniTower: retunVal = "MiniTower"; break;
            case ChassisType.Tower: retunVal = "Tower"; break;
            case ChassisType.Portable: retunVal = "Portable"; break;
            case ChassisType.Laptop: retunVal = "Laptop"; break;
            case ChassisType.Notebook: retunVal = "Notebook"; break;
            case ChassisType.Handheld: retunVal = "Handheld"; break;
            case ChassisType.DockingStation: retunVal = "DockingStation"; break;
            case ChassisType.AllInOne: retunVal = "AllInOne"; break;
            case ChassisType.SubNotebook: retunVal = "SubNotebook"; break;
            case ChassisType.SpaceSaving: retunVal = "SpaceSaving"; break;
            case ChassisType.LunchBox: retunVal = "LunchBox"; break;
            case ChassisType.MainSystemChassis: retunVal = "MainSystemChassis"; break;
            case ChassisType.ExpansionChassis: retunVal = "ExpansionChassis"; break;
            case ChassisType.SubChassis: retunVal = "SubChassis"; break;
            case ChassisType.BusExpansionChassis: retunVal = "BusExpansionChassis"; break;
            case ChassisType.PeripheralChassis: retunVal = "PeripheralChassis"; break;
            case ChassisType.StorageChassis: retunVal = "StorageChassis"; break;
            case ChassisType.RackMountChassis: retunVal = "RackMountChassis"; break;
            case ChassisType.SealedCasePC: retunVal = "SealedCasePC"; break;
            default: break;
        }
        return retunVal;
    }

    /// <summary>
    /// Returns the property of the first instance converted to T, or default(T) when there are no
    /// instances or conversion fails. A null property becomes null for string, but for Int32 the
    /// conversion throws, so the result is 0.
    /// </summary>
    internal T GetWmiValue<T>(string psQueryClass, string psGetProperty)
    {
        ManagementClass mangnmt = null;
        ManagementObjectCollection mcol = null;
        T result = default(T);
        try
        {
            mangnmt = new ManagementClass(psQueryClass);
            mcol = mangnmt.GetInstances();
            foreach (ManagementObject strt in mcol)
            {
                result = (T)Convert.ChangeType(strt.Properties[psGetProperty].Value, typeof(T));
                // Only the first instance is read, e.g. the first processor on a multi-socket
                // machine.
                break;
            }
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("GetWMIObject()", e);
        }
        finally
        {
            if (mcol != null) mcol.Dispose();
            if (mangnmt != null) mangnmt.Dispose();
        }
        return result;
    }

    /// <summary>
    /// Get the Processor details using WMI call.
    /// </summary>
    /// <returns>Returns the processor name.</returns>
    internal string GetProcessorName()
    {
        return GetWmiValue<String>("win32_processor", "Name");
    }

    /// <summary>
    /// To retrive the volume serial number using WMI call.
    /// </summary>
    /// <returns>Returns volume serial number.</returns>
    internal string GetVolumeSerialNumbers()
    {
        ManagementClass mangnmt = new ManagementClass("Win32_LogicalDisk");
        ManagementObjectCollection mcol = mangnmt.GetInstances();
        string vsn = string.Empty;

        foreach (ManagementObject strt in mcol)
        {
            // Serials of all logical disks are joined with no separator. A disk without a serial
            // adds "", so "1A2B3C4D" and "5E6F7A8B" give "1A2B3C4D5E6F7A8B".
            vsn += Convert.ToString(strt["VolumeSerialNumber"]);
        }
        return vsn;
    }

    public string GetMacAddress()
    {
        ManagementClass mgmt = new ManagementClass("Win32_NetworkAdapterConfiguration");
        ManagementObjectCollection objCol = mgmt.GetInstances();
        string str = string.Empty;
        foreach (ManagementObject obj in objCol)
        {
            // The first IP-enabled adapter supplies the address. Later adapters are only disposed.
            if (str == string.Empty)// only return MAC Address from first card  
            {
                if ((bool)obj["IPEnabled"])
                    str = obj["MacAddress"].ToString();
            }
            obj.Dispose();
        }
        // "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E".
        str = str.Replace(":", "");
        return str;
    }

    /// <summary>
    /// To retrive the system model name using WMI call.
    /// </summary>
    /// <returns>Returns the system model name.</returns>
    internal string GetComputerModel()
    {
        return GetWmiValue<String>("Win32_Computersystem", "model");
    }

    /// <summary>
    /// To retrive the motherboard manufacturer name using WMI call.
    /// </summary>
    /// <returns>Returns the motherboard manufacturer name.</returns>
    internal string GetBoardMaker()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

        // A null property makes ToString throw. That is swallowed and the next instance is tried.
        // The labelled fallback text is returned only when no instance yields a value. The methods
        // below follow the same pattern.
        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Manufacturer").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "Board Maker: Unknown";
    }

    /// <summary>
    /// To retrive the  manufacturer product id using WMI call.
    /// </summary>
    /// <returns>Returns the motherboard manufacturer product id.</returns>
    internal string GetBoardProduct()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Product").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "Product: Unknown";
    }


    internal string GetCdRomDriveLetter()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_CDROMDrive");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Drive").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "CD ROM Drive Letter: Unknown";
    }

    /// <summary>
    /// To retrive the bios manufacturer name using WMI call.
    /// </summary>
    /// <returns>Returns the bios manufacturer name.</returns>
    internal string GetBiosMaker()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_BIOS");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Manufacturer").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "BIOS Maker: Unknown";
    }

    /// <summary>
    /// To retrive the bios serial number using WMI call.
    /// </summary>
    /// <returns>Returns the bios serial#.</returns>
    internal string GetBiosSerialNumber()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_BIOS");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("SerialNumber").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "BIOS Serial Number: Unknown";
    }

    /// <summary>
    /// To get the  bios caption information.
    /// </summary>
    /// <returns>Returns the bios caption information.</returns>
    internal string GetBiosCaption()
    {
        ManagementObjectSearcher objSearcher =
            new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_BIOS");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Caption").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "BIOS Caption: Unknown";
    }

    /// <summary>
    /// To get user name using WMI call.
    /// </summary>
    /// <returns></returns>
    internal string GetUserAccountName()
    {
        ManagementObjectSearcher objSearcher =
           new ManagementObjectSearcher(
               "root\\CIMV2", "SELECT * FROM Win32_UserAccount");

        foreach (ManagementObject wmi in objSearcher.Get())
        {
            try
            {
                // If it is available it will be displayed.
                return wmi.GetPropertyValue("Name").ToString();
            }
#pragma warning disable 168
            catch { }
#pragma warning restore 168
        }
        return "User Account Name: Unknown";
    }

    /// <summary>
    /// To get the RAM of the physical system using WMI call.
    /// </summary>
    /// <returns>Returns the RAM string value.In GB</returns>
    internal string GetPhysicalMemory(bool byteConvt)
    {
        string strPhysicalMem = string.Empty;
        try
        {
            long capacity, sumCapacity = 0;
            var searcher = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory");

            ManagementObjectCollection mobjs = searcher.Get();
            sumCapacity = 0;
            capacity = 0;
            foreach (ManagementObject wmi in mobjs)
            {
                // Capacity is in bytes per memory module, and the total is the sum over all
                // modules.
                capacity = Convert.ToInt64(wmi["Capacity"]);
                sumCapacity += capacity;
            }
            if (byteConvt)
            {
                strPhysicalMem = new ScanUtils().FormatBytes(sumCapacity);
            }
            else
            {
                // 1073741824 is 1024^3. Modules of 1 GiB and 512 MiB sum to 1610612736 bytes,
                // which gives "1.5".
                decimal capGB = decimal.Round((sumCapacity / (decimal)1073741824), 2);
                strPhysicalMem = Convert.ToString(capGB);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("HardwareInfo|GetPhysicalMemory", ex);
        }
        return strPhysicalMem;
    }

    internal string GetMemoryDeviceCount()
    {
        int slots = 0;
        ManagementScope ms = new ManagementScope();
        ObjectQuery oq = new ObjectQuery("SELECT MemoryDevices FROM Win32_PhysicalMemoryArray");
        ManagementObjectSearcher query1 = new ManagementObjectSearcher(ms, oq);
        ManagementObjectCollection queryCollection1 = query1.Get();
        foreach (ManagementObject mo in queryCollection1)
        {
            //seems as though some of the computers don't have this property;
            slots = Convert.ToInt32(mo["MemoryDevices"]);
        }
        return (slots.ToString());
    }

    /// <summary>
    /// To get the processor manufacturer using WMI call.
    /// </summary>
    /// <returns>Returns the processor manufacturer name.</returns>
    internal string GetProcessorManufacturer()
    {
        return GetWmiValue<string>("Win32_Processor", "Manufacturer");
    }

    /// <summary>
    /// returns the current operating frequency of the processor using WMI call.
    /// </summary>
    /// <returns>Returns the current clock speed(in MHz) of the processor.</returns>
    internal int GetProcessorClockSpeed()
    {
        return GetWmiValue<Int32>("Win32_Processor", "CurrentClockSpeed");
    }

    /// <summary>
    /// To get default IP gateway using WMI call.
    /// </summary>
    /// <returns>Returns the default IP gateway</returns>
    internal string GetDefaultGateway()
    {
        ManagementClass mangnmt = new ManagementClass("Win32_NetworkAdapterConfiguration");
        ManagementObjectCollection mcol = mangnmt.GetInstances();
        string str = string.Empty;
        foreach (ManagementObject strt in mcol)
        {
            // The check repeats until a gateway is found, so the first IP-enabled adapter that has
            // one supplies it.
            if (str == string.Empty)// only return the gateway from first card  
            {
                if ((bool)strt["IPEnabled"])
                {
                    string[] gateways = strt["DefaultIPGateway"] as string[];
                    if (gateways != null && gateways.Length > 0)
                        str = gateways[0];
                }
            }
            strt.Dispose();
        }
        // Colons are removed from IPv6 gateways too, so "fe80::1" becomes "fe801".
        str = str.Replace(":", "");
        return str;
    }

    /// <summary>
    /// TO calculate the clock speed of the processor based on WMI call.
    /// </summary>
    /// <returns>Returns a double type nullable value.</returns>
    internal double? GetCpuClockSpeed()
    {
        double? retVal = null;
        ManagementClass mo = new ManagementClass("Win32_Processor");

        try
        {
            foreach (ManagementObject managementObject in mo.GetInstances())
            {
                // The unboxing cast requires the WMI value to be uint32. MHz is scaled to GHz, so
                // 3400 gives 3.4.
                retVal = 0.001 * (uint)managementObject.Properties["CurrentClockSpeed"].Value;
                break;
            }
        }
        finally
        {
            mo.Dispose();
        }
        return retVal;
    }

    /// <summary>
    /// To get the sound card details using WMI call.
    /// </summary>
    /// <returns>Returns the sound card name.</returns>
    internal string GetSoundDeviceName()
    {
        return GetWmiValue<string>("Win32_SoundDevice", "Name");
    }

    /// <summary>
    /// Get the video controller description.
    /// </summary>
    /// <returns>Returns the Video controller information.</returns>
    public string GetGraphicsCardInfo()
    {
        return GetWmiValue<string>("Win32_VideoController", "Description");
    }

    public static DataTable GetLogicalDiskTable()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("caption", typeof(string));
        dt.Columns.Add("File_System", typeof(string));
        dt.Columns.Add("Total_Size", typeof(string));
        dt.Columns.Add("Free_Space", typeof(string));
        dt.Columns.Add("Volume_Name", typeof(string));
        dt.Rows.Clear();
        long myValue, nFree;

        ManagementClass mangnmt = new ManagementClass("Win32_LogicalDisk");
        ManagementObjectCollection mcol = mangnmt.GetInstances();
        foreach (ManagementObject strt in mcol)
        {
            myValue = 0;
            nFree = 0;
            // A missing Size or FreeSpace counts as 0, and a missing caption, FileSystem or
            // VolumeName gives empty text.
            myValue = Convert.ToInt64(strt.Properties["Size"].Value);
            // Integer division truncates to whole MiB, so 500105216000 bytes gives 476937 MB.
            myValue = myValue / (1024 * 1024);

            nFree = Convert.ToInt64(strt.Properties["FreeSpace"].Value);
            nFree = nFree / (1024 * 1024);

            dt.Rows.Add(Convert.ToString(strt.Properties["caption"].Value),
                Convert.ToString(strt.Properties["FileSystem"].Value)
                , myValue.ToString() + " MB"
                , nFree.ToString() + " MB", Convert.ToString(strt.Properties["VolumeName"].Value));
        }
        return dt;
    }

    public List<string> GetServiceUserNames()
    {
        List<string> users = new List<string>();
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT StartName FROM win32_service");
            ManagementObjectCollection collection = searcher.Get();

            //filter and list services using LINQ 
            foreach (ManagementObject queryObj in collection.Cast<ManagementObject>().Distinct())
            {

                if (queryObj.GetPropertyValue("StartName") != null)
                {
                    // Lowercasing lets names that differ only in case collapse in the later
                    // Distinct.
                    users.Add(queryObj.GetPropertyValue("StartName").ToString().ToLower());
                }
            }

            // The domain part is dropped before deduplication, so "nt authority\localservice"
            // gives "localservice", and names without a backslash stay as they are.
            users = users.Select(s => s = getLastSegment(s)).Distinct().ToList();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("HardwareInfo|GetAllServiceUsers|", ex);
        }
        return users;
    }

    private static string getLastSegment(string str)
    {
        if (str.Contains("\\"))
        {
            // Only the text after the first backslash is kept.
            str = str.Substring(str.IndexOf("\\") + 1);
        }
        return str;
    }

    /// <summary>
    /// This function may not work correctly in some OS. The function might break.
    /// OS type needs to be changed for arguemnt to not eecuting if
    /// </summary>
    /// <returns>System 32 or 64 bit</returns>
    public int GetOsBitness()
    {
        int retVal = 0;
        // Full paths under SystemRoot are compared without regard to case, so the result is 64
        // when both folders are found, 32 when only System32 is, and 0 otherwise.
        var dirInfo = Directory.GetDirectories(Environment.GetEnvironmentVariable("SystemRoot")).Where(m => m.Equals(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "SysWOW64"), StringComparison.OrdinalIgnoreCase));
        var dirInfoOne = Directory.GetDirectories(Environment.GetEnvironmentVariable("SystemRoot")).Where(m => m.Equals(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32"), StringComparison.OrdinalIgnoreCase));
        if (dirInfoOne.Count() > 0)
        {
            retVal = 32;
            if (dirInfo.Count() > 0)
                retVal = 64;
        }
        return retVal;
    }

    /// <summary>
    /// The values follow the WMI ChassisTypes numbering 1..24 that GetChassisType casts directly,
    /// so they must not be renumbered.
    /// </summary>
    internal enum ChassisType
    {
        Other = 1,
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
}
