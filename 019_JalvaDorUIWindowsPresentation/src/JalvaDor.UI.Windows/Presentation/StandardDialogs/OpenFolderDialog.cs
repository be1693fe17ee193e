using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalvaDor.UI.Windows.Presentation.StandardDialogs
{

    /// <summary>
    /// Represents a common dialog box that allows selecting a folder.
    /// </summary>
    public class OpenFolderDialog : IDisposable
    {
        private const uint FOS_PICKFOLDERS = 0x00000020;
        private const uint FOS_FORCEFILESYSTEM = 0x00000040;
        private const uint FOS_NOVALIDATE = 0x00000100;
        private const uint FOS_NOTESTFILECREATE = 0x00010000;
        private const uint FOS_DONTADDTORECENT = 0x02000000;
        private const uint SIGDN_FILESYSPATH = 0x80058000;

        private string initialFolder;
        private string defaultFolder;
        private string folder;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenFolderDialog"/> class.
        /// </summary>
        public OpenFolderDialog()
        {
        }

        /// <summary>
        /// Gets or sets the root folder where the browsing starts from. Default value is null.
        /// <para>
        /// In case a user has no access to the specified folder, the setting is ignored in order to prevent a crash and the standard folder of the user is used as a default value instead.
        /// <note>Not supported on OS Windows XP.</note>
        /// </para>
        /// </summary>
        public string InitialFolder
        {
            get { return this.initialFolder; }
            set { this.initialFolder = value; }
        }

        /// <summary>
        /// Gets or sets the folder which is selected by default. Default value is null.
        /// </summary>
        public string DefaultFolder
        {
            get { return this.defaultFolder; }
            set { this.defaultFolder = value; }
        }

        /// <summary>
        /// Gets the selected folder.
        /// </summary>
        public string Folder
        {
            get { return this.folder; }
        }

        private void SetSelectedFolder(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Runs a common dialog box with a default owner.
        /// </summary>
        /// <param name="owner">Handle to the top-level window of any object that owns the dialog box.</param>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            if (Environment.OSVersion.Version.Major >= 6)
                return this.ShowVistaDialog(owner);
            return this.ShowXpDialog(owner);
        }

        /// <summary>
        /// Shows the Vista folder browser dialog.
        /// </summary>
        private DialogResult ShowVistaDialog(IWin32Window owner)
        {
            // Description for technical implementation: http://www.codeproject.com/Articles/215949/Vista-File-Dialog-with-Folder-Selection
            var frm = (ShellNativeMethods.IFileDialogNative)new ShellNativeMethods.FileOpenDialogRCW();
            uint options;
            frm.GetOptions(out options);
            options |= FOS_PICKFOLDERS | FOS_FORCEFILESYSTEM | FOS_NOVALIDATE | FOS_NOTESTFILECREATE | FOS_DONTADDTORECENT;
            frm.SetOptions(options);

            if (this.InitialFolder != null)
            {
                ShellNativeMethods.IShellItemNative directoryShellItem;
                var riid = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");
                if (ShellNativeMethods.SHCreateItemFromParsingName(this.InitialFolder, IntPtr.Zero, ref riid, out directoryShellItem) == 0)
                {
                    frm.SetFolder(directoryShellItem);
                }
            }

            if (this.DefaultFolder != null)
            {
                ShellNativeMethods.IShellItemNative directoryShellItem;
                var riid = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");
                if (ShellNativeMethods.SHCreateItemFromParsingName(this.DefaultFolder, IntPtr.Zero, ref riid, out directoryShellItem) == 0)
                {
                    frm.SetDefaultFolder(directoryShellItem);
                }
            }

            if (frm.Show(owner.Handle) == 0)
            {
                ShellNativeMethods.IShellItemNative shellItem;
                if (frm.GetResult(out shellItem) == 0)
                {
                    IntPtr pszString;
                    if (shellItem.GetDisplayName(SIGDN_FILESYSPATH, out pszString) == 0)
                    {
                        if (pszString != IntPtr.Zero)
                        {
                            try
                            {
                                this.SetSelectedFolder(Marshal.PtrToStringAuto(pszString));
                                return DialogResult.OK;
                            }
                            finally
                            {
                                Marshal.FreeCoTaskMem(pszString);
                            }
                        }
                    }
                }
            }

            return DialogResult.Cancel;
        }

        /// <summary>
        /// Provide XP-style folder browser dialog.
        /// </summary>
        private DialogResult ShowXpDialog(IWin32Window owner)
        {
            // Description for technical implementation: http://www.codeproject.com/Tips/1018230/How-to-Select-Folder-in-Csharp-with-SaveFileDialo
            SaveFileDialog fbd = null;
            try
            {
                fbd = new System.Windows.Forms.SaveFileDialog();

                fbd.CheckFileExists = false;
                fbd.CheckPathExists = true;
                fbd.CreatePrompt = false;
                fbd.Filter = " | " + Guid.Empty.ToString();
                fbd.FileName = "Select Folder";
                if (this.InitialFolder != null)
                {
                    fbd.InitialDirectory = this.InitialFolder;
                }
                fbd.OverwritePrompt = false;
                fbd.Title = "Select a Folder ";
                fbd.ValidateNames = false;

                if (fbd.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                {
                    this.SetSelectedFolder(Path.GetDirectoryName(fbd.FileName));
                    return DialogResult.OK;
                }

                return DialogResult.Cancel;
            }
            finally
            {
                fbd?.Dispose();
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="OpenFolderDialog"/>.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
