using System.Runtime.InteropServices;

/// <summary>
/// The shell's ShellLink COM class (CLSID_ShellLink). Creating it makes a shortcut object, which
/// is used through the IShellLink and IPersistFile interfaces it implements. Outside Windows the
/// class is not registered and creating it throws.
/// </summary>
[ComImport]
[Guid("00021401-0000-0000-C000-000000000046")]
[ClassInterface(ClassInterfaceType.None)]
public class ShellLinkObject
{
}
