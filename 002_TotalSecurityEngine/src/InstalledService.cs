using System.Collections.Generic;
using Microsoft.Win32;

/// <summary>
/// An installed service and the executable it runs, read from the services' registry keys.
/// </summary>
public sealed class InstalledService
{
    /// <summary>The service's executable path, as its ImagePath value holds it.</summary>
    public string ImagePath;

    /// <summary>Lists the services that name an executable.</summary>
    public static IEnumerable<InstalledService> GetServices()
    {
        using (RegistryKey services = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services", false))
        {
            if (services == null)
                yield break;
            foreach (string name in services.GetSubKeyNames())
            {
                using (RegistryKey service = services.OpenSubKey(name, false))
                {
                    string imagePath = service == null ? null : service.GetValue("ImagePath") as string;
                    if (!string.IsNullOrEmpty(imagePath))
                        yield return new InstalledService { ImagePath = imagePath };
                }
            }
        }
    }
}
