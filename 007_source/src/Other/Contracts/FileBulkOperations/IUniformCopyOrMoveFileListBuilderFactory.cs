/*
 * Factory contract for uniform copy or move list builders, with an integer Priority next to a
 * Try-pattern creator and a check of whether the parameters are supported.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IUniformCopyOrMoveFileListBuilderFactory
    {
        int Priority { get; }
        bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder agent);
        bool AreParametersSupported(UniformBulkCopyOrMoveParameters parameters);
    }
}
