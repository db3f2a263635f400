/*
 * Records the outcome of the last scan: per-section counts for files, startup and services, error
 * and exclusion counts, when it ran, how long it took, its category and log path, and the clean
 * state, count and date. CleanDate is nullable and starts null, while ScanDate is a plain DateTime
 * that starts as DateTime.MinValue. Nothing here checks that the counts agree with one another.
 */
using System;
using System.Data.SQLite;
using System.Timers;
using System.Xaml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Updator;
using TotalSecurityEngine.IPC;
namespace TotalSecurityEngine.Settings
{
    [Serializable()]
    public sealed class cLastScanSettings
    {
        public Int32 SecFileCount { get; set; }
        public Int32 SecStartupCount { get; set; }
        public Int32 SecServiceCount { get; set; }
        public Int32 TotalErrorCount { get; set; }
        public DateTime ScanDate { get; set; }
        public cEnumsAll.eCleanStatus CleanStatus { get; set; }
        public Int32 CleanTotalCount { get; set; }
        public DateTime? CleanDate { get; set; }
        public cEnums.eScanCategory oScanCategory { get; set; }
        public String LogPath { get; set; }
        public String TimeTaken { get; set; }
        public Int32 ExcludeCount { get; set; }
    }
}
