/*
 * Answers to a file-already-exists conflict; None is the zero value.
 */
namespace JalvaDor.Contracts.Files.BulkOperations
{
	public enum FileBulkOperationFileAlreadyExistsResolution
	{
        None,
        Overwrite,
        OverwriteAll,
        Skip,
        SkipAll,
        Cancel
    }
}
