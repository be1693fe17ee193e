using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native methods used by the Windows installer - the Shell link object.
/// </summary>
internal static partial class ShortcutInterop
{
    /// <summary>
    /// CLSID_ShellLink, the Shell's implementation of IShellLinkW and IPersistFile.
    /// </summary>
    private static readonly Guid ShellLinkClassId = new Guid("00021401-0000-0000-C000-000000000046");

    /// <summary>
    /// CLSCTX_INPROC_SERVER.
    /// </summary>
    private const int ClassContextInProcServer = 1;

    /// <summary>
    /// Creates a Shell link object.
    /// </summary>
    /// <returns>The Shell link, which is also an IPersistFile.</returns>
    public static IShortcutLink CreateShortcutLink()
    {
        Guid classId = ShellLinkClassId;
        Guid interfaceId = typeof(IShortcutLink).GUID;
        object link;
        Marshal.ThrowExceptionForHR(CoCreateInstance(ref classId, IntPtr.Zero, ClassContextInProcServer, ref interfaceId, out link));
        return (IShortcutLink)link;
    }

    [DllImport("ole32.dll")]
    private static extern int CoCreateInstance(ref Guid rclsid, IntPtr pUnkOuter, int dwClsContext, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);
}
