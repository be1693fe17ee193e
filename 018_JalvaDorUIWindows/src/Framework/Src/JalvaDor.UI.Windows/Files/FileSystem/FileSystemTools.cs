/*
 * Exports one MEF part under both its interface and its concrete type, so callers can get a typed
 * FileSystemView or the IFileSystemUI form. Each call builds a new view, lets the composition
 * service fill its imports, then initializes it.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(IFileSystemUIService))]
    [Export(typeof(FileSystemUIService))]
    internal sealed class FileSystemUIService : IFileSystemUIService
    {
        #region Dependencies

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        #endregion

        #region IFileSystemUIService

        IFileSystemUI IFileSystemUIService.GetFileSystemUI()
        {
            return CreateFileSystemUI();
        }

        #endregion

        #region Public methods

        public FileSystemView CreateFileSystemUI()
        {
            var fileSystemUI = new FileSystemView();

            // Imports are filled before Initialize, so initialization runs with the view's
            // injected dependencies already set.
            this.ComponentCompositionService.SatisfyImportsOnce(fileSystemUI);
            fileSystemUI.Initialize();

            return fileSystemUI;
        }
        #endregion
    }
}
