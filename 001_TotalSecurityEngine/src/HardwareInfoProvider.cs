/*
 * Collects hardware and system facts through WMI, mostly reading one property from the first
 * instance a query returns, and packs them into a cHardwareDetails object. GetHardwareDetails is
 * the entry point: it first tries the copy stored as a binary registry value by
 * LoadStoredHardwareDetails, and only when none can be read does it call the individual query
 * helpers, fill a new object and persist it through SaveHardwareDetails. Most helpers fall back to
 * default(T), an empty string or a fixed string-table value when a query yields nothing or throws.
 * The three static delegate fields are created lazily on first use and then reused by
 * GetDistinctDeviceIds and GetOsBitness.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using TotalSecurityEngine.Utility;


public sealed partial class HardwareInfoProvider
{
    /// <summary>
    /// Cached delegate over TrimToAfterSeparator, created the first time GetDistinctDeviceIds needs
    /// it and reused afterwards.
    /// </summary>
    private static System.Func<string, string> trimSelector;
    
    /// <summary>
    /// Cached predicate over IsSixtyFourBitMarker, created on the first GetOsBitness call.
    /// </summary>
    private static System.Func<string, bool> sixtyFourBitFilter;
    
    /// <summary>
    /// Cached predicate over IsThirtyTwoBitMarker, created on the first GetOsBitness call.
    /// </summary>
    private static System.Func<string, bool> thirtyTwoBitFilter;
    
    public HardwareInfoProvider()
    {
    }
    
    /// <summary>
    /// Returns the stored details when the registry holds a readable copy; otherwise builds them
    /// from live queries and saves them. On both paths the ctr value is recomputed from ctp, so the
    /// stored value for it is never used as is. Any exception is logged and not rethrown, so the
    /// caller can get null (load failed and building threw before assignment) or a built object
    /// whose save failed.
    /// </summary>
    public TotalSecurityEngine.Utility.cHardwareDetails GetHardwareDetails()
    {
        TotalSecurityEngine.Utility.cHardwareDetails details = null;
        try
        {
            details = this.LoadStoredHardwareDetails();
            if ((details == null))
            {
                // QueryWmiValue returns null when the query fails, so the coalesce keeps the
                // Equals and ToLower calls below from throwing.
                string model = GetSystemModel() ?? string.Empty;
                // When the model matches either of two string-table values, ignoring case, it is
                // replaced by the value CacheLoader resolves; the replaced value is what ctk and
                // the ctf flag below see.
                if ((model.Equals(StringTable.GetString2(1544458991), System.StringComparison.InvariantCultureIgnoreCase) 
                            || model.Equals(StringTable.GetString2(1544459018), System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    model = CacheLoader.ResolveString(StringTable.GetString2(1544459040));
                }
                TotalSecurityEngine.Utility.cHardwareDetails created = new TotalSecurityEngine.Utility.cHardwareDetails();
                // Each setter takes the result of a separate query. GetProcessorFamilyName does
                // not catch WMI errors, so a failure there jumps to the catch and leaves details
                // null.
                created.ctg(System.Environment.MachineName);
                created.cth(GetBiosSerialNumber());
                created.cti(GetProcessorId());
                created.ctj(GetBiosManufacturer());
                created.ctk(model);
                // Passing true asks for the ScanUtils-formatted size rather than the rounded
                // gigabyte number.
                created.ctl(GetTotalMemory(true));
                created.ctm(GetComputerModel());
                created.ctn(string.Empty);
                created.ctq(GetDriveSerial());
                created.ctp(RegionCatalog.GetOsName());
                created.ctf(GetProcessorFamilyName());
                // This ctf overload receives a bool: true when the lowercased model contains a
                // string-table substring.
                created.ctf(model.ToLower().Contains(StringTable.GetString2(1544441040)));
                created.cts(cw.cxk());
                created.ctt(cw.cxf());
                // Assigned before ctr is set, so if classification or saving throws, the caller
                // still receives the built object.
                details = created;
                details.ctr(ClassifyMachineType(details.ctp()));
                // Persisting here makes later calls take the stored path and skip the WMI queries;
                // the bool result is ignored.
                SaveHardwareDetails(details);
            }
            else
            {
                // The stored object's ctr is overwritten from its own ctp on every call.
                details.ctr(ClassifyMachineType(details.ctp()));
            }
        }
        catch (System.Exception ex)
        {
            // Logged and swallowed; details keeps whatever it held when the exception occurred.
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544459065), ex);
        }
        return details;
    }
    
    /// <summary>
    /// Lowercases the input and returns a fixed string-table value when it contains a marker
    /// substring, otherwise an empty string. The input must not be null, since ToLower is called on
    /// it directly.
    /// </summary>
    public string ClassifyMachineType(string value)
    {
        string result = string.Empty;
        value = value.ToLower();
        if (value.Contains(StringTable.GetString2(1544459149)))
        {
            result = StringTable.GetString2(1544459156);
        }
        return result;
    }
    
    /// <summary>
    /// Reads a byte array from the registry and deserializes it. Returns null when the value is
    /// absent; the cast is inside the try, so a deserialization error or a wrong type is logged and
    /// also yields null.
    /// </summary>
    public TotalSecurityEngine.Utility.cHardwareDetails LoadStoredHardwareDetails()
    {
        TotalSecurityEngine.Utility.cHardwareDetails details = null;
        byte[] data = RegionCatalog.GetRegistryValue<byte[]>(StringTable.GetString2(1544459237), null);
        if ((data != null))
        {
            try
            {
                details = ((TotalSecurityEngine.Utility.cHardwareDetails)(BinarySerializer.bpl(data)));
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544459249), ex);
            }
        }
        return details;
    }
    
    /// <summary>
    /// Returns false only for null input. Otherwise it writes the serialized bytes under the same
    /// registry value name LoadStoredHardwareDetails reads and returns true; serializer or registry
    /// exceptions are not caught here.
    /// </summary>
    public bool SaveHardwareDetails(TotalSecurityEngine.Utility.cHardwareDetails details)
    {
        bool saved = false;
        if ((details == null))
        {
            return saved;
        }
        RegionCatalog.SetRegistryValue<byte[]>(StringTable.GetString2(1544459237), BinarySerializer.bpl(details), Microsoft.Win32.RegistryValueKind.Binary);
        return true;
    }
    
    /// <summary>
    /// Walks every instance and every element of a ushort array property and returns the first
    /// element from 1 to 24 as the enum. For example, [0, 30, 11] yields 11. Returns Unknown when
    /// no element is in range, and it has no try, so query and cast errors reach the caller.
    /// </summary>
    internal HardwareInfoProvider.ProcessorFamily GetProcessorFamily()
    {
        System.Management.ManagementClass processorClass = new System.Management.ManagementClass(StringTable.GetString2(1544458262));
        foreach (ManagementObject processor in processorClass.GetInstances())
        {
            foreach (ushort family in ((ushort[])(processor[StringTable.GetString2(1544458290)])))
            {
                if (((family > 0) 
                            && (family < 25)))
                {
                    return ((HardwareInfoProvider.ProcessorFamily)(family));
                }
            }
        }
        return HardwareInfoProvider.ProcessorFamily.Unknown;
    }
    
    internal string GetProcessorFamilyName()
    {
        // Default name, kept when the family has no matching case below.
        string name = StringTable.GetString2(1544458311);
        switch (this.GetProcessorFamily())
        {
            case HardwareInfoProvider.ProcessorFamily.Unknown:
                name = StringTable.GetString2(1544478407);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel8086:
                name = StringTable.GetString2(1544458323);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel80286:
                name = StringTable.GetString2(1544458333);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel386:
                name = StringTable.GetString2(1544458357);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel486:
                name = StringTable.GetString2(1544458374);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel8087:
                name = StringTable.GetString2(1544458390);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel80287:
                name = StringTable.GetString2(1544458402);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel80387:
                name = StringTable.GetString2(1544458419);
                break;
            case HardwareInfoProvider.ProcessorFamily.Intel80487:
                name = StringTable.GetString2(1544458430);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumBrand:
                name = StringTable.GetString2(1544458447);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumPro:
                name = StringTable.GetString2(1544458456);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumII:
                name = StringTable.GetString2(1544458483);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumMmx:
                name = StringTable.GetString2(1544458492);
                break;
            case HardwareInfoProvider.ProcessorFamily.Celeron:
                name = StringTable.GetString2(1544458514);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumIIXeon:
                name = StringTable.GetString2(1544458528);
                break;
            case HardwareInfoProvider.ProcessorFamily.PentiumIII:
                name = StringTable.GetString2(1544458545);
                break;
            case HardwareInfoProvider.ProcessorFamily.M1Family:
                name = StringTable.GetString2(1544458569);
                break;
            case HardwareInfoProvider.ProcessorFamily.M2Family:
                name = StringTable.GetString2(1544458594);
                break;
            case HardwareInfoProvider.ProcessorFamily.CeleronM:
                name = StringTable.GetString2(1544458609);
                break;
            case HardwareInfoProvider.ProcessorFamily.Pentium4HT:
                name = StringTable.GetString2(1544458639);
                break;
            case HardwareInfoProvider.ProcessorFamily.Reserved22:
                name = StringTable.GetString2(1544458663);
                break;
            case HardwareInfoProvider.ProcessorFamily.Reserved23:
                name = StringTable.GetString2(1544458682);
                break;
            case HardwareInfoProvider.ProcessorFamily.DuronFamily:
                name = StringTable.GetString2(1544458707);
                break;
        }
        return name;
    }
    
    /// <summary>
    /// Converts the named property of the first instance to T with Convert.ChangeType; the break
    /// stops after that instance. It returns default(T), such as null for string or 0 for int, when
    /// there are no instances or when any step throws, and the error is logged.
    /// </summary>
    internal T QueryWmiValue<T>(string className, string propertyName)
    {
        System.Management.ManagementClass managementClass;
        System.Management.ManagementObjectCollection instances;
        T result;
        result = default(T);
        managementClass = null;
        instances = null;
        try
        {
            managementClass = new System.Management.ManagementClass(className);
            instances = managementClass.GetInstances();
            foreach (ManagementObject instance in instances)
            {
                result = ((T)(System.Convert.ChangeType(instance.Properties[propertyName].Value, typeof(T))));
                break;
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544458720), ex);
        }
        finally
        {
            // Both WMI objects are disposed whether the query succeeded or not.
            instances.Dispose();
            managementClass.Dispose();
        }
        return result;
    }
    
    internal string GetBiosSerialNumber()
    {
        // Goes through QueryWmiValue, so a failed query gives null instead of an exception.
        return this.QueryWmiValue<string>(StringTable.GetString2(1544458747), StringTable.GetString2(1544459789));
    }
    
    /// <summary>
    /// Appends one property from every instance with no separator; Convert.ToString turns a null
    /// property into an empty string, and with no instances the result is empty.
    /// </summary>
    internal string GetConcatenatedWmiProperties()
    {
        System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.GetString2(1544459802));
        System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
        string result = string.Empty;
        foreach (ManagementObject instance in instances)
        {
            result = (result + System.Convert.ToString(instance[StringTable.GetString2(1544459826)]));
        }
        return result;
    }
    
    /// <summary>
    /// Takes the property of the first adapter whose boolean flag is true; later adapters are only
    /// visited to be disposed. A string-table separator is then removed, and the result is empty
    /// when no adapter qualifies.
    /// </summary>
    public string GetFirstEnabledMacAddress()
    {
        System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.GetString2(1544459849));
        System.Management.ManagementObjectCollection adapters = managementClass.GetInstances();
        string mac = string.Empty;
        foreach (ManagementObject adapter in adapters)
        {
            if (((mac == string.Empty) 
                        && ((bool)(adapter[StringTable.GetString2(1544459889)]))))
            {
                mac = adapter[StringTable.GetString2(1544459905)].ToString();
            }
            adapter.Dispose();
        }
        // Removing the separator leaves only the characters between separators.
        mac = mac.Replace(StringTable.GetString2(1544479906), string.Empty);
        return mac;
    }
    
    internal string GetSystemModel()
    {
        return this.QueryWmiValue<string>(StringTable.GetString2(1544459920), StringTable.GetString2(1544440875));
    }
    
    /// <summary>
    /// Returns the first instance whose property can be read and turned into a string; a null value
    /// or a missing property throws inside the try, and the loop moves on to the next instance. The
    /// string-table fallback is returned when none succeed.
    /// </summary>
    internal string GetProcessorId()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544459964));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460000)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544460021);
    }
    
    /// <summary>
    /// Same query as GetProcessorId but reads a different property, with its own fallback string.
    /// </summary>
    internal string GetBiosManufacturer()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544459964));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460050)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544460060);
    }
    
    /// <summary>
    /// Same first-readable-instance pattern against a different query, with its own fallback.
    /// </summary>
    internal string GetVideoControllerName()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544460085));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460120)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544460132);
    }
    
    /// <summary>
    /// Reads the same property name as GetProcessorId, but from a different query.
    /// </summary>
    internal string GetSystemManufacturer()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544460169));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460000)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544460202);
    }
    
    /// <summary>
    /// Shares its query with GetSystemManufacturer and GetSystemUuid; only the property and the
    /// fallback differ.
    /// </summary>
    internal string GetSystemProductName()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544460169));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460224)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544460245);
    }
    
    /// <summary>
    /// First readable value of a third property from that shared query, with its own fallback
    /// string.
    /// </summary>
    internal string GetSystemUuid()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544460169));
        foreach (ManagementObject obj in searcher.Get())
        {
            string value;
            try
            {
                value = obj.GetPropertyValue(StringTable.GetString2(1544460283)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544459269);
    }
    
    /// <summary>
    /// Reads the same property name that GetBiosSerialNumber reads, through a searcher with its own
    /// query.
    /// </summary>
    internal string GetSystemSerialNumber()
    {
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544459949), StringTable.GetString2(1544459297));
        foreach (System.Management.ManagementObject obj in searcher.Get())
        {
            try
            {
                string value = obj.GetPropertyValue(StringTable.GetString2(1544459789)).ToString();
                return value;
            }
            catch
            {
            }
        }
        return StringTable.GetString2(1544459339);
    }
    
    /// <summary>
    /// Sums a capacity property over all returned modules. With formatted set, the total goes to
    /// ScanUtils.FormatBytes; otherwise it is converted to gigabytes. Any failure is logged and the
    /// result stays an empty string.
    /// </summary>
    internal string GetTotalMemory(bool formatted)
    {
        long total;
        string result = string.Empty;
        try
        {
            long capacity;
            System.Management.ManagementScope scope = new System.Management.ManagementScope();
            System.Management.ObjectQuery query = new System.Management.ObjectQuery(StringTable.GetString2(1544459370));
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(scope, query);
            System.Management.ManagementObjectCollection modules = searcher.Get();
            total = 0L;
            capacity = 0L;
            foreach (System.Management.ManagementObject module in modules)
            {
                capacity = System.Convert.ToInt64(module[StringTable.GetString2(1544459418)]);
                total = (total + capacity);
            }
            if (formatted)
            {
                result = new ScanUtils().FormatBytes(total);
            }
            else
            {
                // 1073741824 is 1024 cubed, so bytes become binary gigabytes rounded to two
                // places. For example, 17179869184 gives 16 and 1610612736 gives 1.5.
                decimal gigabytes = System.Math.Round(((decimal)total / 1073741824M), 2);
                result = System.Convert.ToString(gigabytes);
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544459435), ex);
        }
        return result;
    }
    
    /// <summary>
    /// The count is overwritten on each iteration, so the last instance's value is returned; it is
    /// "0" when the query returns nothing. Errors are not caught.
    /// </summary>
    internal string GetPhysicalMemoryCount()
    {
        int count = 0;
        System.Management.ManagementScope scope = new System.Management.ManagementScope();
        System.Management.ObjectQuery query = new System.Management.ObjectQuery(StringTable.GetString2(1544459470));
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(scope, query);
        System.Management.ManagementObjectCollection results = searcher.Get();
        foreach (System.Management.ManagementObject obj in results)
        {
            count = System.Convert.ToInt32(obj[StringTable.GetString2(1544459524)]);
        }
        return count.ToString();
    }
    
    internal string GetComputerModel()
    {
        return this.QueryWmiValue<string>(StringTable.GetString2(1544459544), StringTable.GetString2(1544460000));
    }
    
    /// <summary>
    /// Converted to int through QueryWmiValue, so a failed query returns 0.
    /// </summary>
    internal int GetProcessorClockSpeed()
    {
        return this.QueryWmiValue<int>(StringTable.GetString2(1544459544), StringTable.GetString2(1544459570));
    }
    
    /// <summary>
    /// Same selection as GetFirstEnabledMacAddress, including the separator removal, but reads a
    /// different property of the first flagged adapter.
    /// </summary>
    internal string GetNetworkAdapterMac()
    {
        System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.GetString2(1544459849));
        System.Management.ManagementObjectCollection adapters = managementClass.GetInstances();
        string mac = string.Empty;
        foreach (System.Management.ManagementObject adapter in adapters)
        {
            if (((mac == string.Empty) 
                        && ((bool)(adapter[StringTable.GetString2(1544459889)]))))
            {
                mac = adapter[StringTable.GetString2(1544459594)].ToString();
            }
            adapter.Dispose();
        }
        mac = mac.Replace(StringTable.GetString2(1544479906), string.Empty);
        return mac;
    }
    
    /// <summary>
    /// Multiplies the first instance's clock value by 0.001, so 2400 gives 2.4. The result is null
    /// when there are no instances. The unboxing cast requires the property to hold a uint, and
    /// exceptions are not caught; the finally only disposes the class.
    /// </summary>
    internal System.Nullable<double> GetCpuSpeedGhz()
    {
        System.Nullable<double> speed;
        speed = default(System.Nullable<double>);
        System.Management.ManagementClass processorClass = new System.Management.ManagementClass(StringTable.GetString2(1544459544));
        try
        {
            foreach (System.Management.ManagementObject processor in processorClass.GetInstances())
            {
                speed = new System.Nullable<double>(((double)(0.001 
                                * ((uint)(processor.Properties[StringTable.GetString2(1544459570)].Value)))));
                break;
            }
        }
        finally
        {
            ((System.IDisposable)(processorClass)).Dispose();
        }
        return speed;
    }
    
    internal string GetBaseBoardSerial()
    {
        // A QueryWmiValue read, returning null on failure.
        return this.QueryWmiValue<string>(StringTable.GetString2(1544459619), StringTable.GetString2(1544459789));
    }
    
    public string GetDriveSerial()
    {
        // Also stored by GetHardwareDetails through ctq; returns null when the query fails.
        return this.QueryWmiValue<string>(StringTable.GetString2(1544459643), StringTable.GetString2(1544459671));
    }
    
    /// <summary>
    /// Builds a table with five string columns and adds one row per instance. Size and free space
    /// are divided by 1024 twice with integer division, so 500107862016 becomes 488386584 and then
    /// 476940 before the unit suffix is appended. There is no try, so a missing property value
    /// throws to the caller.
    /// </summary>
    public static System.Data.DataTable GetDiskDriveTable()
    {
        System.Data.DataTable table = new System.Data.DataTable();
        table.Columns.Add(StringTable.GetString2(1544459685), typeof(string));
        table.Columns.Add(StringTable.GetString2(1544459703), typeof(string));
        table.Columns.Add(StringTable.GetString2(1544459717), typeof(string));
        table.Columns.Add(StringTable.GetString2(1544459732), typeof(string));
        table.Columns.Add(StringTable.GetString2(1544459755), typeof(string));
        table.Rows.Clear();
        long size;
        long freeSpace;
        System.Management.ManagementClass diskClass = new System.Management.ManagementClass(StringTable.GetString2(1544459802));
        System.Management.ManagementObjectCollection disks = diskClass.GetInstances();
        foreach (ManagementObject disk in disks)
        {
            size = 0L;
            freeSpace = 0L;
            size = System.Convert.ToInt64(disk.Properties[StringTable.GetString2(1544459769)].Value.ToString());
            size = (size / 1024);
            size = (size / 1024);
            freeSpace = System.Convert.ToInt64(disk.Properties[StringTable.GetString2(1544460806)].Value.ToString());
            freeSpace = (freeSpace / 1024);
            freeSpace = (freeSpace / 1024);
            table.Rows.Add(new object[] {
                        disk.Properties[StringTable.GetString2(1544459685)].Value.ToString(),
                        disk.Properties[StringTable.GetString2(1544460822)].Value.ToString(),
                        (size.ToString() + StringTable.GetString2(1544460837)),
                        (freeSpace.ToString() + StringTable.GetString2(1544460837)),
                        disk.Properties[StringTable.GetString2(1544460851)].Value.ToString()});
        }
        return table;
    }
    
    /// <summary>
    /// Collects the lowercased non-null id property of each distinct result. Each id is then cut to
    /// the text after the separator and de-duplicated again, so ids that differ only before the
    /// separator collapse into one. On an exception the error is logged and the list built so far,
    /// untrimmed, is returned.
    /// </summary>
    public System.Collections.Generic.List<string> GetDistinctDeviceIds()
    {
        System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        try
        {
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString2(1544460866));
            System.Management.ManagementObjectCollection results = searcher.Get();
            foreach (ManagementObject obj in System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Cast<ManagementObject>(results)))
            {
                if ((obj.GetPropertyValue(StringTable.GetString2(1544460904)) != null))
                {
                    ids.Add(obj.GetPropertyValue(StringTable.GetString2(1544460904)).ToString().ToLower());
                }
            }
            // The Select below runs over this alias; ids is then replaced by the trimmed, distinct
            // list.
            System.Collections.Generic.List<string> collected = ids;
            if ((trimSelector == null))
            {
                trimSelector = new System.Func<string, string>(TrimToAfterSeparator);
            }
            ids = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(collected, trimSelector)));
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544460920), ex);
        }
        return ids;
    }
    
    /// <summary>
    /// Lists the subdirectories of the directory named by an environment variable and checks for
    /// two exact marker paths. It returns 0 when the 32-bit marker is absent, even if the 64-bit
    /// marker exists. It returns 32 when only the 32-bit marker is present, and 64 when both are
    /// present.
    /// </summary>
    public int GetOsBitness()
    {
        int bitness = 0;
        string[] firstDirectories = System.IO.Directory.GetDirectories(System.Environment.GetEnvironmentVariable(StringTable.GetString2(1544460961)));
        if ((sixtyFourBitFilter == null))
        {
            sixtyFourBitFilter = new System.Func<string, bool>(IsSixtyFourBitMarker);
        }
        System.Collections.Generic.IEnumerable<string> sixtyFourMatches = System.Linq.Enumerable.Where(firstDirectories, sixtyFourBitFilter);
        string[] secondDirectories = System.IO.Directory.GetDirectories(System.Environment.GetEnvironmentVariable(StringTable.GetString2(1544460961)));
        if ((thirtyTwoBitFilter == null))
        {
            thirtyTwoBitFilter = new System.Func<string, bool>(HardwareInfoProvider.IsThirtyTwoBitMarker);
        }
        System.Collections.Generic.IEnumerable<string> thirtyTwoMatches = System.Linq.Enumerable.Where(secondDirectories, thirtyTwoBitFilter);
        // The Where results are lazy, so these Count calls are where the filters actually run.
        if ((System.Linq.Enumerable.Count(thirtyTwoMatches) > 0))
        {
            bitness = 32;
            if ((System.Linq.Enumerable.Count(sixtyFourMatches) > 0))
            {
                bitness = 64;
            }
        }
        return bitness;
    }
    
    /// <summary>
    /// When the separator occurs, keeps the text starting one character after its first occurrence;
    /// a value without it is returned unchanged.
    /// </summary>
    private static string TrimToAfterSeparator(string value)
    {
        if (value.Contains(StringTable.GetString2(1544442990)))
        {
            value = value.Substring((value.IndexOf(StringTable.GetString2(1544442990)) + 1));
        }
        return value;
    }
    
    /// <summary>
    /// Exact, case-sensitive comparison of the whole path, not a suffix match.
    /// </summary>
    private static bool IsSixtyFourBitMarker(string path)
    {
        return path.Equals(StringTable.GetString2(1544460976));
    }
    
    /// <summary>
    /// Exact, case-sensitive whole-path comparison, the same as the 64-bit check.
    /// </summary>
    private static bool IsThirtyTwoBitMarker(string path)
    {
        return path.Equals(StringTable.GetString2(1544461006));
    }
}
