/*
 * Holds the project and one file system node ID that ShowFileVersioningUi receives. Both are plain
 * settable properties with no validation, so either may stay null.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.UI
{
    public class AmazonFileVersioningUiConfiguration
    {
        private IProject project;
        public IProject Project
        {
            get { return project; }
            set { project = value; }
        }

        private string fileSystemNodeID;
        public string FileSystemNodeID
        {
            get { return fileSystemNodeID; }
            set { fileSystemNodeID = value; }
        }
    }
}
