/*
 * Builds a dictionary of product, registration, machine, OS, registry and last-scan details when
 * the object is constructed, with keys taken from StringTable. Collection replaces any earlier
 * dictionary first, so a rerun starts fresh, and values are stored as Object, mixing strings with
 * numbers.
 */
using System;
using System.Collections.Generic;
using TotalSecurityEngine.Base;
using System.Windows;
using System.Windows.Controls;

public sealed class SystemInfoReport
{
    /// <summary>
    /// Each CollectReportFields call replaces this wholesale, so callers still holding the old
    /// reference keep the old contents.
    /// </summary>
    private Dictionary<String, Object> reportFields;

    public SystemInfoReport()
    {
        this.CollectReportFields();
    }

    public Dictionary<String, Object> GetReportFields()
    {
        return this.reportFields;
    }

    public void SetReportFields(Dictionary<String, Object> fields)
    {
        this.reportFields = fields;
    }

    public void CollectReportFields()
    {
        try
        {
            // The new dictionary is installed before any reads, so if a later step throws, the
            // caller still sees the entries added so far.
            this.SetReportFields(new Dictionary<String, Object>());
            TotalSecurityEngine.Settings.cLastScanSettings lastScan = RegionCatalog.Settings.GetLastScanDetails();
            this.GetReportFields().Add(StringTable.GetString2(1544485211), RegionCatalog.GetProductVersion());
            // Stored as lowercase text: Boolean.ToString gives "True" or "False", which is lowered
            // to "true" or "false".
            this.GetReportFields().Add(StringTable.GetString2(1544485216), (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered).ToString().ToLower());

            // The language and edition keys are present only when those values are non-null.
            if (RegionCatalog.Settings.LangAbv != null)
            {
                this.GetReportFields().Add(StringTable.GetString2(1544485234), RegionCatalog.Settings.LangAbv.ToLower());
            }
            if (RegionCatalog.GetEdition() != null)
            {
                this.GetReportFields().Add(StringTable.GetString2(1544485244), RegionCatalog.GetEdition());
            }
            this.GetReportFields().Add(StringTable.GetString2(1544485261), RegionCatalog.GetMachineName());
            this.GetReportFields().Add(StringTable.GetString2(1544485278), RegionCatalog.GetMachineName());
            this.GetReportFields().Add(StringTable.GetString2(1544485290), RegionCatalog.GetOsName());
            this.GetReportFields().Add(StringTable.GetString2(1544485307), RegionCatalog.GetOsVersion());
            this.GetReportFields().Add(StringTable.GetString2(1544485319), RegionCatalog.GetOsArchitecture());
            this.GetReportFields().Add(StringTable.GetString2(1544485334), RegionCatalog.GetCulture());
            // The machine id is reported as its CRC in string form rather than as the id itself.
            this.GetReportFields().Add(StringTable.GetString2(1544485344), BinarySerializer.GetCrc(RegionCatalog.GetMachineId()).ToString());
            // Each registry read passes String.Empty as its second argument.
            this.GetReportFields().Add(StringTable.GetString2(1544485363), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441646), String.Empty));
            this.GetReportFields().Add(StringTable.GetString2(1544485374), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441658), String.Empty));
            this.GetReportFields().Add(StringTable.GetString2(1544486408), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441694), String.Empty));
            this.GetReportFields().Add(StringTable.GetString2(1544486426), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441705), String.Empty));
            this.GetReportFields().Add(StringTable.GetString2(1544486436), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441669), String.Empty));
            this.GetReportFields().Add(StringTable.GetString2(1544486454), RegionCatalog.GetRegistryValue<String>(StringTable.GetString2(1544441682), String.Empty));
            // With a last scan only one count is added, but without one that key and two more are
            // added as zero, so the set of keys differs between the two cases.
            if (lastScan != null)
            {
                this.GetReportFields().Add(StringTable.GetString2(1544486471), lastScan.TotalErrorCount);
            }
            else
            {
                this.GetReportFields().Add(StringTable.GetString2(1544486471), 0);
                this.GetReportFields().Add(StringTable.GetString2(1544486484), 0);
                this.GetReportFields().Add(StringTable.GetString2(1544486507), 0);
            }
        }
        catch (Exception ex)
        {
            // Dictionary.Add throws on a repeated key, and like any other failure this ends
            // collection here and is only logged.
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544486527), ex);
        }
    }
}
