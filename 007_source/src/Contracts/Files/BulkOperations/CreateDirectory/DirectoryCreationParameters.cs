/*
 * Holds the inputs for creating one directory: the project, service name, the parent and new
 * directory node IDs, and an annotations bag.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.BulkOperations.CreateDirectory
{
    public class DirectoryCreationParameters
    {
        /// <summary>
        /// Annotations has only a getter, so it is created here and callers add to it rather than
        /// replace it.
        /// </summary>
        public DirectoryCreationParameters() => Annotations = new Annotations();

        public IProject Project { get; set; }

        public string ServiceName { get; set; }

        public string ParentFileNodeID { get; set; }
        public string DirectoryFileNodeID { get; set; }

        public Annotations Annotations { get; }
    }
}
