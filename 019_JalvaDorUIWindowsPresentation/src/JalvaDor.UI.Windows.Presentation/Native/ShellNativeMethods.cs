/*
 * Declares the native shell calls used to drive a file dialog from managed code.
 * SHCreateItemFromParsingName turns a path into an IShellItemNative, which can be passed to the
 * dialog's SetFolder, SetDefaultFolder or AddPlace. GetResult, GetCurrentSelection and GetFolder
 * hand items back, which are then read through GetDisplayName or GetAttributes. Both interfaces
 * derive from IUnknown, so each method binds to the native vtable slot given by its position in
 * the declaration, and reordering or inserting members sends calls to the wrong native method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Native shell declarations for file dialogs and shell items.
/// </summary>
internal static partial class ShellNativeMethods
{
    /// <summary>
    /// The HRESULT comes back as an int instead of an exception, so callers must check it;
    /// interfaceId is the GUID of the interface requested for item, normally that of
    /// IShellItemNative.
    /// </summary>
    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern int SHCreateItemFromParsingName([MarshalAs(UnmanagedType.LPWStr)] string path, IntPtr bindContext, ref Guid interfaceId, [MarshalAs(UnmanagedType.Interface)] out IShellItemNative item);

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("42F85136-DB7E-439C-85F1-E4075D135FC8")]
    internal interface IFileDialogNative
    {
        /// <summary>
        /// With PreserveSig the raw HRESULT is returned as the uint rather than thrown, so the
        /// caller sees a dismissed dialog as a non-success value; IntPtr.Zero means no owner
        /// window.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Show([In, Optional] IntPtr ownerHandle);

        /// <summary>
        /// filterSpec is an unmanaged pointer that the caller fills with fileTypeCount entries and
        /// keeps allocated for the duration of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFileTypes([In] uint fileTypeCount, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr filterSpec);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFileTypeIndex([In] uint fileTypeIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetFileTypeIndex(out uint fileTypeIndex);

        /// <summary>
        /// The cookie returned here is the only handle Unadvise accepts; events is a raw COM
        /// pointer supplied by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Advise([In, MarshalAs(UnmanagedType.Interface)] IntPtr events, out uint cookie);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Unadvise([In] uint cookie);

        /// <summary>
        /// The options bit mask replaces the current set, so read it with GetOptions and OR in the
        /// new flags to keep the existing ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetOptions([In] uint options);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetOptions(out uint options);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDefaultFolder([In, MarshalAs(UnmanagedType.Interface)] IShellItemNative folder);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFolder([In, MarshalAs(UnmanagedType.Interface)] IShellItemNative folder);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetFolder([MarshalAs(UnmanagedType.Interface)] out IShellItemNative folder);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetCurrentSelection([MarshalAs(UnmanagedType.Interface)] out IShellItemNative item);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFileName([In, MarshalAs(UnmanagedType.LPWStr)] string name);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string name);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetTitle([In, MarshalAs(UnmanagedType.LPWStr)] string title);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetOkButtonLabel([In, MarshalAs(UnmanagedType.LPWStr)] string text);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFileNameLabel([In, MarshalAs(UnmanagedType.LPWStr)] string label);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetResult([MarshalAs(UnmanagedType.Interface)] out IShellItemNative item);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint AddPlace([In, MarshalAs(UnmanagedType.Interface)] IShellItemNative item, uint placement);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetDefaultExtension([In, MarshalAs(UnmanagedType.LPWStr)] string defaultExtension);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Close([MarshalAs(UnmanagedType.Error)] uint result);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetClientGuid([In] ref Guid clientId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint ClearClientData();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetFilter([MarshalAs(UnmanagedType.Interface)] IntPtr filter);
    }

    [ComImport]
    [Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellItemNative
    {
        /// <summary>
        /// handler comes back as a raw interface pointer whose reference the caller owns and must
        /// release.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint BindToHandler([In] IntPtr bindContext, [In] ref Guid handlerId, [In] ref Guid interfaceId, [MarshalAs(UnmanagedType.Interface)] out IntPtr handler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetParent([MarshalAs(UnmanagedType.Interface)] out IShellItemNative parent);

        /// <summary>
        /// name points to a natively allocated wide string; read it with Marshal.PtrToStringUni and
        /// free it with Marshal.FreeCoTaskMem.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetDisplayName([In] uint nameType, out IntPtr name);

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetAttributes([In] uint mask, out uint attributes);

        /// <summary>
        /// order is zero when the two items match under the comparison that hint selects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Compare([In, MarshalAs(UnmanagedType.Interface)] IShellItemNative item, [In] uint hint, out int order);
    }
}
