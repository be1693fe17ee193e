using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Native methods used by the Windows installer.
/// </summary>
internal static partial class ShortcutInterop
{
    /// <summary>
    /// COM reference for IShellLinkW.
    /// </summary>
    [ComImport]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShortcutLink
    {
        /// <summary>
        /// Retrieves the path and file name of a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// <para>This function returns S_FALSE if the shortcut, target or working directory is not defined.</para>
        /// </summary>
        /// <param name="pszFile">A pointer to a buffer that contains the path and file name. Successful returns are always null-terminated. If the link object does not identify a file system item, this parameter returns an empty string.</param>
        /// <param name="cch">The size, in characters, of the buffer pointed to by pszFile.</param>
        /// <param name="pfd">Not used.</param>
        /// <param name="fFlags">The flags that specify the type of path to retrieve. Can be SLGP_SHORTPATH (8.3 format), SLGP_UNCPRIORITY, or SLGP_RAWPATH.</param>
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszFile, int cch, IntPtr pfd, int fFlags);

        /// <summary>
        /// Retrieves the list of item identifiers for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="ppidl">The address of a pointer to an ITEMIDLIST structure specifying the location of the target. This parameter is valid only if the Shell link object was successfully loaded by the IPersistFile::Load method; otherwise, its value is undefined.</param>
        void GetIDList(out IntPtr ppidl);

        /// <summary>
        /// Sets the pointer to an ITEMIDLIST structure (or other pointer, as in the case of an alternate-form, namespace extension's ItemIDList object) in the Shell link object.
        /// </summary>
        /// <param name="ppidl">A pointer to the ITEMIDLIST structure. If this parameter is NULL, all idetifier list information is deleted from the Shell link object.</param>
        void SetIDList(IntPtr ppidl);

        /// <summary>
        /// Retrieves the description string for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszName">A pointer to a buffer into which the link's description string is copied.</param>
        /// <param name="cch">The size, in characters, of the buffer pointed to by pszName.</param>
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszName, int cch);

        /// <summary>
        /// Sets the description for a Shell link object. The description can be any application-defined string.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszName">A pointer to a null-terminated string that contains the new description string.</param>
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

        /// <summary>
        /// Retrieves the name of the working directory for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszDir">A pointer to a buffer that, when this method returns successfully, receives the path of the working directory.</param>
        /// <param name="cch">The size, in characters, of the buffer pointed to by pszDir.</param>
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszDir, int cch);

        /// <summary>
        /// Sets the name of the working directory for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszDir">A pointer to a buffer that contains the path of the working directory.</param>
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

        /// <summary>
        /// Retrieves the command-line arguments associated with a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszArgs">A pointer to a buffer into which the command-line arguments are copied.</param>
        /// <param name="cch">The size, in characters, of the buffer pointed to by pszArgs.</param>
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszArgs, int cch);

        /// <summary>
        /// Sets the contents of the Arguments value for the shortcut object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszArgs">A pointer to a buffer that specifies the new command-line arguments.</param>
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

        /// <summary>
        /// Retrieves the hot key for a Shell link object.
        /// </summary>
        /// <param name="wHotKey">When this method returns, contains the address of a WORD value that specifies the current hot key for the Shell link object.</param>
        void GetHotkey(out short wHotKey);

        /// <summary>
        /// Sets a hot key for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="wHotKey">A WORD value that specifies the new hot key for the Shell link object.</param>
        void SetHotkey(short wHotKey);

        /// <summary>
        /// Retrieves the show command for a Shell link object. The show command sets the initial show state of the window.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="piShowCmd">Pointer to an integer that receives the current show command setting. The following values are defined.</param>
        void GetShowCmd(out int piShowCmd);

        /// <summary>
        /// Sets the show command for a Shell link object. The show command sets the initial show state of the window.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="iShowCmd">Initializes the show command. If this value is less than SW_SHOWNORMAL it's set to SW_SHOWNORMAL, if this value is greater than SW_MAX it is set to SW_SHOWNORMAL.</param>
        void SetShowCmd(int iShowCmd);

        /// <summary>
        /// Retrieves the location (path and index) of the icon for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszIconPath">The address of a buffer that receives the path of the file containing the icon.</param>
        /// <param name="cch">The size, in characters, of the buffer pointed to by pszIconPath.</param>
        /// <param name="piIcon">The address of an integer that receives the index of the icon within the file whose path is retrieved in the pszIconPath buffer.</param>
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszIconPath, int cch, out int piIcon);

        /// <summary>
        /// Sets the location (path and index) of the icon for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszIconPath">A pointer to a null-terminated string that contains the path for the file that contains the icon.</param>
        /// <param name="iIcon">The index of the icon.</param>
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

        /// <summary>
        /// Sets the relative path to the Shell link object.
        /// </summary>
        /// <param name="pszPathRel">A pointer to a null-terminated string that specifies a relative path to use when resolving the Shell link object.</param>
        /// <param name="dwReserved">Reserved. Must be zero.</param>
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);

        /// <summary>
        /// Attempts to find the target of a Shell link, even if it has been moved or renamed.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="hwnd">A handle to the parent window that the Shell can use to display a UI to assist the resolution. This window handle can be NULL, in which case the UI is disabled.</param>
        /// <param name="fFlags">The flags for the resolution.</param>
        void Resolve(IntPtr hwnd, int fFlags);

        /// <summary>
        /// Sets the path and file name of the target for a Shell link object.
        /// <para>This function returns NOERROR on success.</para>
        /// </summary>
        /// <param name="pszFile">A pointer to a null-terminated string that specifies the path and file name of the new target for the Shell link object.</param>
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    };
}
