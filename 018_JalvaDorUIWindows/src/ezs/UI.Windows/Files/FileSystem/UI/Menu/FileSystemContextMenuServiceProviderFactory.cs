/*
 * Hands file system UIs a single shared context menu provider, but only when the local file system
 * service accepts their project. The provider is built and composed on the first accepted request,
 * then cached in a field for later calls.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using System.ComponentModel.Composition;

namespace App.Shell
{
    [Export(typeof(IFileSystemContextMenuServiceProviderFactory))]
    sealed class FileSystemContextMenuServiceProviderFactory : IFileSystemContextMenuServiceProviderFactory
    {
        [Import]
        private IComponentCompositionService compositionService;
        /// <summary>
        /// Cached provider; reads and writes go through lock(this).
        /// </summary>
        private IFileSystemContextMenuServiceProvider provider;

        [Import]
        private ILocalFileSystemService localFileSystemService;

        #region IFileSystemContextMenuServiceProviderFactory Members

        public bool TryGetProvider(IFileSystemUI fileSystemUI, out IFileSystemContextMenuServiceProvider result)
        {
            // A rejected project returns false with a null result, and no provider is built.
            if (!this.localFileSystemService.IsProjectValid(fileSystemUI.FileSystemProvider.Project))
            {
                result = null;
                return false;
            }

            lock (this)
            {
                result = this.provider;
            }

            // The lock covers only the read and the write. Two concurrent first calls can each
            // build and compose a provider, and the later assignment is the one kept.
            if (result == null)
            {
                result = new ContextMenuProvider();
                // Imports are satisfied before caching, so no caller receives an uncomposed
                // provider.
                this.compositionService.SatisfyImportsOnce(result);

                lock (this)
                {
                    this.provider = result;
                }
            }

            return true;
        }

        #endregion

        #region IFileSystemUIServiceProviderFactory Members

        public int Priority
        {
            get { return 0; }
        }

        #endregion
    }
}
