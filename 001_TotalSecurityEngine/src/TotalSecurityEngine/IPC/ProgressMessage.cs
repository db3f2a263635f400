/*
 * Defines two serializable progress messages, one for a scan and one for a USB scan, each made of
 * public fields. A new instance of either starts with zero counts, error none, area None, an empty
 * current file name and progress type ProgressInitialize.
 */
using System;
using System.Reflection.Emit;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.IPC
{
    [Serializable()]
    public sealed class wcfCommunicationProgress
    {
        public long TotalFilesCount = 0;
        public long TotalCleanedFiles = 0;
        public cEnums.eErrorCodes oProgressError = cEnums.eErrorCodes.none;
        public cEnums.eScanAreas oScanAreas = cEnums.eScanAreas.None;
        public int ScanAreaProgress = 0;
        public int TotalScanProgress = 0;
        public string CurrentFileName = String.Empty;
        public eProgressType oProgressType = TotalSecurityEngine.IPC.eProgressType.ProgressInitialize;
    }


    [Serializable()]
    public sealed class wcfUSBProgress
    {
        public long TotalFilesCount = 0;
        public long TotalCleanedFiles = 0;

        public cEnums.eErrorCodes oProgressError = cEnums.eErrorCodes.none;
        /// <summary>
        /// In the USB message, the field named oScanAreas holds an eUSBScanStatus rather than an
        /// eScanAreas. TotalInfectedFiles exists only in this class.
        /// </summary>
        public cEnums.eUSBScanStatus oScanAreas = cEnums.eUSBScanStatus.None;
        public int ScanAreaProgress = 0;
        public int TotalScanProgress = 0;
        public int TotalInfectedFiles = 0;
        public string CurrentFileName = String.Empty;
        public eProgressType oProgressType = eProgressType.ProgressInitialize;
    }
}
