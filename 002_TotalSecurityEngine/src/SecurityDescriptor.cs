using System.IO;
using System.Security.AccessControl;

/// <summary>
/// Sets the protection of a file's access control list (DACL). A protected DACL ignores the
/// inheritable entries of the parent folder; an unprotected one takes them in again, next to the
/// file's own entries. Where the OS keeps no Windows ACLs, reading them throws and the caller's
/// catch runs.
/// </summary>
public sealed class SecurityDescriptor
{
    public enum ProtectionLevel
    {
        Unprotected
    }

    /// <summary>
    /// Reads the file's DACL, sets its protection to the given level and writes it back. The
    /// file's explicit entries are kept.
    /// </summary>
    public void ApplyProtection(string path, ProtectionLevel level)
    {
        FileSecurity security = File.GetAccessControl(path, AccessControlSections.Access);
        security.SetAccessRuleProtection(level != ProtectionLevel.Unprotected, true);
        File.SetAccessControl(path, security);
    }
}
