/*
 * Factory contract for directory-creation file list builders: TryGetBuilder reports through its
 * bool whether a builder came back, and AreParametersSupported answers the support question on its
 * own.
 */
using JalvaDor.Contracts.FileSystem;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IDirectoryCreationFileListBuilderFactory
    {
        bool TryGetBuilder(DirectoryCreationParameters parameters, out IDirectoryCreationFileListBuilder builder);
        bool AreParametersSupported(DirectoryCreationParameters parameters);
    }
}
