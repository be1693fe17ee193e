// Missing from the first commit: written from its callers (RenameDialog2 and WorkspaceExplorerController): what the
// folder dialog names: a new folder in a parent folder, or the new name of a folder or connection in its parent.
using JalvaDor.Contracts.Projects;

namespace Dialogs
{
    internal enum FolderDialogMode { NewFolder, RenameFolder }

    internal sealed class FolderDialogParameters
    {
        private string originalName;
        private string newName;
        private ISolutionFolder parentFolder;

        public FolderDialogMode Type { get; set; }

        public string GetOriginalName() => originalName;

        public void SetOriginalName(string value) => originalName = value;

        public string GetNewName() => newName;

        public void SetNewName(string value) => newName = value;

        /// <summary>The folder that holds the item, whose other items' names are taken.</summary>
        public ISolutionFolder GetParentFolder() => parentFolder;

        public void SetParentFolder(ISolutionFolder value) => parentFolder = value;
    }
}
