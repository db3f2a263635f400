/*
 * Records the outcome of the most recent scan and clean as plain counts, dates, an enum status, a
 * scan category, a log path and a time-taken string, with each property reading and writing its
 * own field and no logic between them.
 */
using System;
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.Settings
{
	/// <summary>
	/// Serializable lets runtime serialization store the private fields by field name, so renaming
	/// a field can stop older saved data from loading into it.
	/// </summary>
	[Serializable]
	public class cLastScanSettings
	{
        private int _SecFileCount;
        private int _SecStartupCount;
        private int _SecServiceCount;
        private int _TotalErrorCount;
        /// <summary>
        /// ScanDate is a plain DateTime and defaults to DateTime.MinValue when unset, while
        /// CleanDate is nullable and stays null until a clean date is assigned.
        /// </summary>
        private DateTime _ScanDate;
        /// <summary>
        /// Starts at the enum's zero value until set.
        /// </summary>
        private cEnumsAll.eCleanStatus _CleanStatus;
        private int _CleanTotalCount;
        private DateTime? _CleanDate;
        private cEnums.eScanCategory _eScanCategory;
        private string _LogPath;
        /// <summary>
        /// Time taken is text, so no unit or format is enforced.
        /// </summary>
        private string _TimeTaken;
        private int _ExcludeCount;        


        public int SecFileCount
        {
            get { return _SecFileCount; }
            set { _SecFileCount = value; }
        }
        public int SecStartupCount
        {
            get { return _SecStartupCount; }
            set { _SecStartupCount = value; }
        }
        public int SecServiceCount
        {
            get { return _SecServiceCount; }
            set { _SecServiceCount = value; }
        }
        public int TotalErrorCount
        {
            get { return _TotalErrorCount; }
            set { _TotalErrorCount = value; }
        }
        public DateTime ScanDate
        {
            get { return _ScanDate; }
            set { _ScanDate = value; }
        }
        public cEnumsAll.eCleanStatus CleanStatus
        {
            get { return _CleanStatus; }
            set { _CleanStatus = value; }
        }
        public int CleanTotalCount
        {
            get { return _CleanTotalCount; }
            set { _CleanTotalCount = value; }
        }
        public DateTime? CleanDate
        {
            get { return _CleanDate; }
            set { _CleanDate = value; }
        }
        public cEnums.eScanCategory oScanCategory
        {
            get { return _eScanCategory; }
            set { _eScanCategory = value; }
        }
        public string LogPath
        {
            get { return _LogPath; }
            set { _LogPath = value; }
        }
        public string TimeTaken
        {
            get { return _TimeTaken; }
            set { _TimeTaken = value; }
        }
        public int ExcludeCount
        {
            get { return _ExcludeCount; }
            set { _ExcludeCount = value; }
        }
	}
}
