/*
 * Holds the project and an array of file system node IDs that ShowRestoreDeletedFilesUi receives.
 * The setter stores the caller's array itself, so later changes to it show through.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.UI
{
    public class AmazonRestoreDeletedFilesUiConfiguration
    {
        private IProject project;
        public IProject Project
        {
            get { return project; }
            set { project = value; }
        }

        private string[] fileSystemNodeIDs;
        public string[] FileSystemNodeIDs
        {
            get { return fileSystemNodeIDs; }
            set { fileSystemNodeIDs = value; }
        }
    }
}
