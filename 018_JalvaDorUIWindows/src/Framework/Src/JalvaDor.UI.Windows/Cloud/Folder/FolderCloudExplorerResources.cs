/*
 * Exports a MEF service whose only member returns the shared Icons.FolderImage resource as the
 * image for cloud explorer folders.
 */
using JalvaDor.Contracts.Cloud.Folder.UI;
using System.ComponentModel.Composition;

namespace App.Shell
{
    [Export(typeof(IFolderCloudExplorerUIService))]
    internal sealed class FolderCloudExplorerUIService : IFolderCloudExplorerUIService
    {
        #region IFolderCloudExplorerUIService

        public object CloudExplorerFolderImage
        {
            get { return Icons.FolderImage; }
        }

        #endregion
    }
}
