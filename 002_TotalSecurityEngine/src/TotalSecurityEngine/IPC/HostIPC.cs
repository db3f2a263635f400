/*
 * Defines two serializable progress records, one for scans split into areas and one for USB scans.
 * Each carries an error code, the current file name, file counts and two progress integers, and
 * every field starts at a fixed default.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Web.Security;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace TotalSecurityEngine.IPC
{
    [Serializable]
    public class wcfCommunicationProgress
    {
        public Base.cEnums.eErrorCodes oProgressError = Base.cEnums.eErrorCodes.NONE;
        public string CurrentFileName = string.Empty;
        public Base.cEnums.eScanAreas oScanAreas = Base.cEnums.eScanAreas.None;
        public long TotalCleanedFiles = 0;
        public long TotalFilesCount = 0;
        public eProgressType oProgressType = eProgressType.ProgressInitialize;
        public int ScanAreaProgress = 0;
        public int TotalScanProgress = 0;
    }

    [Serializable]
    public sealed class wcfUSBProgress
    {
        public Base.cEnums.eErrorCodes oProgressError = Base.cEnums.eErrorCodes.NONE;
        public string CurrentFileName = string.Empty;
        /// <summary>
        /// This field has the same name as the one in wcfCommunicationProgress but uses the USB
        /// scan status enum instead of the scan areas enum.
        /// </summary>
        public Base.cEnums.eUSBScanStatus oScanAreas = Base.cEnums.eUSBScanStatus.None;
        public long TotalCleanedFiles = 0;
        public long TotalFilesCount = 0;
        public eProgressType oProgressType = eProgressType.ProgressInitialize;
        public int ScanAreaProgress = 0;
        public int TotalScanProgress = 0;
        /// <summary>
        /// Only the USB record counts infected files, and it uses an int while the other file
        /// counts are long.
        /// </summary>
        public int TotalInfectedFiles = 0;
    }
}
