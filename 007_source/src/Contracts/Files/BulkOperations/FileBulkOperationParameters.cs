/*
 * Describes a whole bulk operation: source and target project and service, the operation type and
 * the per-file operation items. Preparation agents deliver it through the Result of their stop
 * arguments.
 */
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationParameters
    {
        public FileBulkOperationParameters()
        {
        }

        public IProject SourceProject { get; set; }

        public string SourceServiceName { get; set; }

        public IProject TargetProject { get; set; }

        public string TargetServiceName { get; set; }

        public FileBulkOperationType OperationType { get; set; }

        public FileOperationParameters[] OperationItems { get; set; }

        /// <summary>
        /// The setter is private, so this instance is the only one; callers add entries instead of
        /// replacing it.
        /// </summary>
        public Annotations Annotations { get; private set; } = new Annotations();
    }
}
