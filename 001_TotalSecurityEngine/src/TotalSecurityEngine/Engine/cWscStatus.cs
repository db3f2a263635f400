/*
 * Carries five integer status codes as one serializable value: on-access, database, scan,
 * protection update and settings.
 */
using System;


namespace TotalSecurityEngine.Engine
{
    [Serializable()]
    public sealed class cWscStatus
    {
        public int nOnAccessStatus { get; set; }
        public int nDBStatus { get; set; }
        public int nScanSubStatus { get; set; }
        public int nProtectionUpdateSubStatus { get; set; }
        public int nSettingSubStatus { get; set; }
    }

}
