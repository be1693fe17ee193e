using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The shell's FileOpenDialog coclass, created by OpenFolderDialog.
/// </summary>
internal static partial class ShellNativeMethods
{
    [ComImport]
    [Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    internal class FileOpenDialogRCW
    {
    }
}
