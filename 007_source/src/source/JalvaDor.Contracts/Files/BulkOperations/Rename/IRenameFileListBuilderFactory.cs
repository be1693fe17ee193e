/*
 * Checks whether rename parameters are supported and tries to produce a rename file list builder.
 */
namespace JalvaDor.Contracts.Files.BulkOperations.Rename
{
    public interface IRenameFileListBuilderFactory
    {
        bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder agent);

		bool AreParametersSupported(RenameFileListBuilderParameters parameters);
	}
}
