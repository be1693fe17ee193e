/*
 * Checks whether deletion parameters are supported and tries to produce a deletion file list
 * builder, reporting success as a bool.
 */
namespace JalvaDor.Contracts.Files.BulkOperations.Delete
{
    public interface IDeletionFileListBuilderFactory
    {
        bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder agent);

		bool AreParametersSupported(DeletionFileListBuilderParameters parameters);
	}
}
