/*
 * Factory contract for rename file list builders, with a Try-pattern creator and a separate check
 * of whether the parameters are supported.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IRenameFileListBuilderFactory
    {
        bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder agent);
        bool AreParametersSupported(RenameFileListBuilderParameters parameters);
    }
}
