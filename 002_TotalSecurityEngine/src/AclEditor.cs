using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

/// <summary>
/// Edits a file's access control list: the constructor reads the file's security descriptor,
/// InsertAllowedAce adds entries to its DACL in memory, and ApplyTo writes it to a file. The
/// numbers are the Win32 ones: sections are AccessControlSections bits (2 = the DACL), ACE flags
/// are AceFlags bits (3 = object and container inherit) and the access mask is a raw ACCESS_MASK
/// (0x10000000 = GENERIC_ALL). Where the OS keeps no Windows ACLs, reading them throws and the
/// caller's catch runs.
/// </summary>
public sealed class AclEditor
{
    private readonly RawSecurityDescriptor descriptor;

    public AclEditor(string path, int sections)
    {
        FileSecurity security = File.GetAccessControl(path, (AccessControlSections)sections);
        this.descriptor = new RawSecurityDescriptor(security.GetSecurityDescriptorBinaryForm(), 0);
    }

    /// <summary>
    /// Puts an access-allowed entry for the named account (for example "Administrators") first in
    /// the DACL, so that it is checked before the others. A file with no DACL gets one holding just
    /// this entry. A name that is not an account throws IdentityNotMappedException.
    /// </summary>
    public void InsertAllowedAce(int aceFlags, int accessMask, string account)
    {
        SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
        CommonAce ace = new CommonAce((AceFlags)aceFlags, AceQualifier.AccessAllowed, accessMask, sid, false, null);
        RawAcl dacl = this.descriptor.DiscretionaryAcl;
        if (dacl == null)
        {
            dacl = new RawAcl(GenericAcl.AclRevision, 1);
            this.descriptor.DiscretionaryAcl = dacl;
            this.descriptor.SetFlags(this.descriptor.ControlFlags | ControlFlags.DiscretionaryAclPresent);
        }
        dacl.InsertAce(0, ace);
    }

    /// <summary>
    /// Writes the given sections of the edited descriptor to the file.
    /// </summary>
    public void ApplyTo(string path, int sections)
    {
        byte[] binaryForm = new byte[this.descriptor.BinaryLength];
        this.descriptor.GetBinaryForm(binaryForm, 0);
        FileSecurity security = new FileSecurity();
        security.SetSecurityDescriptorBinaryForm(binaryForm, (AccessControlSections)sections);
        File.SetAccessControl(path, security);
    }
}
