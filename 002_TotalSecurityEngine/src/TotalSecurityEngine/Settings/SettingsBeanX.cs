/*
 * Groups on/off switches for shields, active protection and general behaviour into three sealed
 * classes of plain auto-properties. Each switch is false until it is set.
 */
namespace TotalSecurityEngine.Settings
{
    public sealed class ALLShields
    {
        public bool OnAccessOn { get; set; }
        public bool WebShieldOn { get; set; }
        public bool UsbProtectionOn { get; set; }
        public bool LiveUpdateOn { get; set; }
        public bool FireWallOn { get; set; }
    }

    public sealed class ActiveProtection
    {
        /// <summary>
        /// ALLShields also has an OnAccessOn property. The two are separate values, and nothing
        /// here keeps them in step.
        /// </summary>
        public bool OnAccessOn { get; set; }
        public bool IsAllowAllExtension { get; set; }
    }

    public sealed class GeneralSettingGeneric
    {
        public bool AutoLaunch { get; set; }
        public bool AutoScan { get; set; }
        public bool CloseOnExist { get; set; }
        public bool ScanCompressFile { get; set; }
        public bool PlaySound { get; set; }
    }
}
