/*
 * Progress stages have fixed values 0 to 7, so each stage keeps its number wherever it is stored
 * or sent as an int.
 */
using System;
using System.Management;

namespace TotalSecurityEngine.IPC
{
    #region eProgressType

    [Serializable]
    public enum eProgressType : int
    {
        ProgressScanStart = 0,
        ProgressInitialize = 1,
        ProgressScanning = 2,
        ProgressItemFound = 3,
        ProgressComplete = 4,
        ProgressError = 5,
        ProgressStop = 6,
        ExternalDeviceError = 7,
    }

    #endregion eProgressType

}
