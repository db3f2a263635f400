using System;
using System.Runtime.InteropServices;

/// <summary>
/// Registers a window for the device arrival and removal messages (WM_DEVICECHANGE) of the
/// device interface classes the USB detection watches. The six classes are not named in the
/// sources; these are the system's USB device, disk, volume, CD-ROM, floppy and USB hub classes.
/// </summary>
public sealed class DriverScanner
{
    public Guid FirstDeviceClass = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
    public Guid SecondDeviceClass = new Guid("53F56307-B6BF-11D0-94F2-00A0C91EFB8B");
    public Guid ThirdDeviceClass = new Guid("53F5630D-B6BF-11D0-94F2-00A0C91EFB8B");
    public Guid FourthDeviceClass = new Guid("53F56308-B6BF-11D0-94F2-00A0C91EFB8B");
    public Guid FifthDeviceClass = new Guid("53F56311-B6BF-11D0-94F2-00A0C91EFB8B");
    public Guid SixthDeviceClass = new Guid("F18A0E88-C30C-11D0-8815-00A0C906BED8");

    private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

    [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotification", SetLastError = true)]
    private static extern IntPtr NativeRegisterDeviceNotification(IntPtr recipient, IntPtr filter, int flags);

    /// <summary>The window handle receives the class's device messages; zero when refused.</summary>
    public IntPtr RegisterDeviceNotification(IntPtr handle, Guid deviceClass)
    {
        SetupApi.DEV_BROADCAST_DEVICEINTERFACE filter = new SetupApi.DEV_BROADCAST_DEVICEINTERFACE();
        filter.dbcc_size = Marshal.SizeOf(filter);
        filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
        filter.dbcc_classguid = deviceClass;
        IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
        try
        {
            Marshal.StructureToPtr(filter, buffer, false);
            return NativeRegisterDeviceNotification(handle, buffer, 0);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
}
