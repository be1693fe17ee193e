/*
 * Lets a caller check whether directory creation parameters are supported and try to get a
 * matching file list builder, with the bool reporting success.
 */
namespace JalvaDor.Contracts.Files.BulkOperations.CreateDirectory
{
    public interface IDirectoryCreationFileListBuilderFactory
    {
		bool TryGetBuilder(DirectoryCreationParameters parameters, out IDirectoryCreationFileListBuilder builder);

		bool AreParametersSupported(DirectoryCreationParameters parameters);
	}
}
