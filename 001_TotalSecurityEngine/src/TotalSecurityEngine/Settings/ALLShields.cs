/*
 * Defines three plain settings holders. ALLShields keeps five on/off flags, ActiveProtection keeps
 * an on-access flag and an allow-all-extensions flag, and GeneralSettingGeneric keeps five general
 * preferences. Each property only reads or writes its private field, with no validation and no
 * change notification.
 */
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
    public sealed class ALLShields
    {
        /// <summary>
        /// All five flags start false, so a new instance reports every shield as off until set.
        /// </summary>
        private bool AllOnAccess = false;
        private bool AllWebShield = false;
        private bool AllUsbProtection = false;
        private bool AllLiveUpdate = false;
        private bool AllFireWall = false;

        public bool OnAccessOn
        {
            get
            {
                return AllOnAccess;
            }
            set
            {
                AllOnAccess = value;
            }
        }
        public bool WebShieldOn
        {
            get
            {
                return AllWebShield;
            }
            set
            {
                AllWebShield = value;
            }
        }
        public bool UsbProtectionOn
        {
            get
            {
                return AllUsbProtection;
            }
            set
            {
                AllUsbProtection = value;
            }
        }
        public bool LiveUpdateOn
        {
            get
            {
                return AllLiveUpdate;
            }
            set
            {
                AllLiveUpdate = value;
            }
        }
        public bool FireWallOn
        {
            get
            {
                return AllFireWall;
            }
            set
            {
                AllFireWall = value;
            }
        }
    }

    public sealed class ActiveProtection
    {
        /// <summary>
        /// ActiveProtection.OnAccessOn shares its name with ALLShields.OnAccessOn but has its own
        /// field, so setting one leaves the other unchanged.
        /// </summary>
        private bool bActiveProtection = false;
        private bool bAllowAllExtension = false;

        public bool OnAccessOn
        {
            get
            {
                return bActiveProtection;
            }
            set
            {
                bActiveProtection = value;
            }
        }
        public bool IsAllowAllExtension
        {
            get
            {
                return bAllowAllExtension;
            }
            set
            {
                bAllowAllExtension = value;
            }
        }
    }

    public sealed class GeneralSettingGeneric
    {
        /// <summary>
        /// These fields have no initializer, so they start false, the same as the explicitly
        /// initialized fields in the other two classes.
        /// </summary>
        private bool bAutoLaunch;
        private bool bAutoScan;
        private bool bCloseOnExist;
        private bool bCompressFile;
        private bool bPlaySound;

        public bool AutoLaunch
        {
            get
            {
                return bAutoLaunch;
            }
            set
            {
                bAutoLaunch = value;
            }
        }
        public bool AutoScan
        {
            get
            {
                return bAutoScan;
            }
            set
            {
                bAutoScan = value;
            }
        }
        public bool CloseOnExist
        {
            get
            {
                return bCloseOnExist;
            }
            set
            {
                bCloseOnExist = value;
            }
        }
        /// <summary>
        /// ScanCompressFile is backed by bCompressFile, so the property and field names differ when
        /// tracing reads and writes.
        /// </summary>
        public bool ScanCompressFile
        {
            get
            {
                return bCompressFile;
            }
            set
            {
                bCompressFile = value;
            }
        }
        public bool PlaySound
        {
            get
            {
                return bPlaySound;
            }
            set
            {
                bPlaySound = value;
            }
        }
    }
}
