/*
 * Hands out a file system image provider only for projects that the local file system service
 * accepts as valid.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Projects;

namespace App.Shell
{
    [Export(typeof(IFileSystemUISupportProviderFactory))]
    internal sealed class FileSystemUISupportProviderFactory : IFileSystemUISupportProviderFactory
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        [Import]
        private ILocalFileSystemService localFileSystemService = null;

        public bool TryGetProvider(IProject openedProject, out IFileSystemUISupportProvider provider)
        {
            // An invalid project yields false with a null provider, and nothing is built or
            // composed.
            if (!this.localFileSystemService.IsProjectValid(openedProject))
            {
                provider = null;
                return false;
            }

            provider = new FileSystemImageProvider();
            // A new provider is made on every successful call, and its imports are filled before
            // it is returned.
            compositionService.SatisfyImportsOnce(provider);
            return true;
        }
    }
}
