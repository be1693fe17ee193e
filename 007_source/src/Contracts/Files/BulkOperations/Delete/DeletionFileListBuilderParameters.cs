/*
 * Holds what a delete list builder needs: the project, the service name and the node IDs of the
 * files to remove.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.BulkOperations.Delete
{
    public class DeletionFileListBuilderParameters
    {
        public DeletionFileListBuilderParameters()
        {
        }

        public IProject Project { get; set; }

        public string ServiceName { get; set; }

        public string[] FilesNodeIDs { get; set; }

        /// <summary>
        /// Created once with the object and has only a getter, so entries are added to it rather
        /// than replaced.
        /// </summary>
        public Annotations Annotations { get; } = new Annotations();
    }
}
