namespace TotalSecurity.Views
{
    /// <summary>
    /// A newly seen drive, handed to the USB-detected notice (the USB pop-up reads it as its Tag).
    /// </summary>
    public sealed class UsbDeviceInfo
    {
        private string driveName;
        private string driveId;

        public string GetDriveName()
        {
            return this.driveName;
        }

        public void SetDriveName(string value)
        {
            this.driveName = value;
        }

        public string GetDriveId()
        {
            return this.driveId;
        }

        public void SetDriveId(string value)
        {
            this.driveId = value;
        }
    }
}
