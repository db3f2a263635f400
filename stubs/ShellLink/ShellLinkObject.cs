// Plain stand-in for the Windows shell's ShellLink COM class (CLSID_ShellLink, made by
// 002 src/ShellLinkObject.cs on Windows), used where the OS is not Windows: there COM is missing
// and creating the class throws. Written from its one caller, PathHelper.ResolveShortcut, which
// loads a shortcut through IPersistFile and reads its target and arguments through IShellLink.
// Load reads the .lnk file as the Shell Link Binary File Format lays it out: the target is the
// LinkInfo's local base path (with its common path suffix), the arguments are the
// COMMAND_LINE_ARGUMENTS string. A shortcut with no LinkInfo (a shell item only) has no target
// here. The other IShellLink members are not called and throw.

using System;
using System.IO;
using System.Text;

public class ShellLinkObject : PathHelper.IPersistFile, PathHelper.IShellLink
{
    private const int HasLinkTargetIdList = 0x01, HasLinkInfo = 0x02, HasArguments = 0x20, IsUnicode = 0x80;

    private string target = string.Empty;
    private string arguments = string.Empty;

    public void Load(string fileName, uint mode)
    {
        byte[] data = File.ReadAllBytes(fileName);
        int flags = BitConverter.ToInt32(data, 20);
        int offset = BitConverter.ToInt32(data, 0);
        if ((flags & HasLinkTargetIdList) != 0)
        {
            offset += 2 + BitConverter.ToUInt16(data, offset);
        }
        if ((flags & HasLinkInfo) != 0)
        {
            // VolumeIDAndLocalBasePath: the local base path and the common path suffix, both ANSI.
            if ((BitConverter.ToInt32(data, offset + 8) & 1) != 0)
            {
                target = ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 16))
                    + ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 24));
            }
            offset += BitConverter.ToInt32(data, offset);
        }
        // StringData in order: name, relative path, working folder, arguments, icon location; each
        // one is there only when its flag (0x04 << index) is set.
        for (int index = 0; index < 4; index++)
        {
            if ((flags & (0x04 << index)) == 0)
            {
                continue;
            }
            int count = BitConverter.ToUInt16(data, offset);
            int size = (flags & IsUnicode) != 0 ? count * 2 : count;
            if ((0x04 << index) == HasArguments)
            {
                arguments = ((flags & IsUnicode) != 0 ? Encoding.Unicode : Encoding.Default).GetString(data, offset + 2, size);
            }
            offset += 2 + size;
        }
    }

    private static string ReadAnsi(byte[] data, int start)
    {
        int end = Array.IndexOf(data, (byte)0, start);
        return Encoding.Default.GetString(data, start, end - start);
    }

    void PathHelper.IShellLink.GetPath(StringBuilder file, int maxPath, out PathHelper.FindData findData, PathHelper.GetPathFlags flags)
    {
        findData = default(PathHelper.FindData);
        file.Append(target);
    }

    public void GetArguments(StringBuilder args, int maxPath)
    {
        args.Append(arguments);
    }

    void PathHelper.IPersist.GetClassId(out Guid classId) { throw new NotSupportedException(); }
    void PathHelper.IPersistFile.GetClassId(out Guid classId) { throw new NotSupportedException(); }
    public int IsDirty() { throw new NotSupportedException(); }
    public void Save(string fileName, bool remember) { throw new NotSupportedException(); }
    public void SaveCompleted(string fileName) { throw new NotSupportedException(); }
    public void GetCurFile(string fileName) { throw new NotSupportedException(); }
    public void GetIdList(out IntPtr idList) { throw new NotSupportedException(); }
    public void SetIdList(IntPtr idList) { throw new NotSupportedException(); }
    public void GetDescription(StringBuilder name, int maxName) { throw new NotSupportedException(); }
    public void SetDescription(string name) { throw new NotSupportedException(); }
    public void GetWorkingDirectory(StringBuilder dir, int maxPath) { throw new NotSupportedException(); }
    public void SetWorkingDirectory(string dir) { throw new NotSupportedException(); }
    public void SetArguments(string args) { throw new NotSupportedException(); }
    public void GetHotkey(out short hotkey) { throw new NotSupportedException(); }
    public void SetHotkey(short hotkey) { throw new NotSupportedException(); }
    public void GetShowCommand(out int showCmd) { throw new NotSupportedException(); }
    public void SetShowCommand(int showCmd) { throw new NotSupportedException(); }
    public void GetIconLocation(StringBuilder iconPath, int maxIconPath, out int iconIndex) { throw new NotSupportedException(); }
    public void SetIconLocation(string iconPath, int iconIndex) { throw new NotSupportedException(); }
    public void SetRelativePath(string relativePath, int reserved) { throw new NotSupportedException(); }
    void PathHelper.IShellLink.Resolve(IntPtr hwnd, PathHelper.ResolveFlags flags) { throw new NotSupportedException(); }
    public void SetPath(string file) { throw new NotSupportedException(); }
}
