// Missing from the first commit: written from its callers (WorkspaceExplorerController's folder and connection renaming,
// RenameDialog2): what the name dialog asks for, in which folder, and the name given.
using JalvaDor.Contracts.Projects;

namespace Dialogs
{
    internal enum FolderDialogMode
    {
        NewFolder,
        RenameFolder
    }

    internal sealed class FolderDialogParameters
    {
        private string originalName;
        private string newName;
        private ISolutionFolder parentFolder;

        public FolderDialogMode Type { get; set; }

        public string GetOriginalName()
        {
            return originalName;
        }

        public void SetOriginalName(string value)
        {
            originalName = value;
        }

        /// <summary>The name the item has now (none for a new folder).</summary>
        public string GetName()
        {
            return originalName;
        }

        public void SetName(string value)
        {
            newName = value;
        }

        public string GetNewName()
        {
            return newName;
        }

        public void SetParentFolder(ISolutionFolder value)
        {
            parentFolder = value;
        }

        /// <summary>The folder the name must be unique in.</summary>
        public ISolutionFolder GetProject()
        {
            return parentFolder;
        }
    }
}
