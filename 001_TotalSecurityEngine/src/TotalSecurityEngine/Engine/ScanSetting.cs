/*
 * Holds scan configuration: the selected scan category, separate location lists for quick, deep
 * and custom scans, the scan areas with a selection flag for each, and whether the user changed
 * the settings. cLocations pairs a location and its full form with selected and enabled flags. No
 * list is initialized, so each one is null until assigned.
 */
using System;
using System.Collections.Generic;
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.Engine
{
    [Serializable()]
    public sealed class cLocations
    {
        public String sLocation { get; set; }
        public Boolean bIsSelected { get; set; }
        public Boolean bIsEnable { get; set; }
        public String sFullLocation  { get; set; }
    }

    [Serializable()]
    public sealed class cScanArea
    {
        public cEnums.eScanAreas ScanSection { get; set; }
        public Boolean IsSected { get; set; }
    }

    [Serializable()]
    public sealed class cScanSettings
    {
        public cEnums.eScanCategory ScanType { get; set; }
        public List<cLocations> QuickScanLocations { get; set; }
        public List<cLocations> DeepScanLocations  { get; set; }
        public List<cLocations> CustomScanLocations { get; set; }        
        public List<cScanArea> AllScanArea { get; set; }

        public Boolean IsSettingChangeByUser { get; set; }
    }

}
