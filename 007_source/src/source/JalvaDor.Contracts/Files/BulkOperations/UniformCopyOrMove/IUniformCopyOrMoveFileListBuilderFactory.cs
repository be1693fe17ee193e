namespace JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove
{
    /// <summary>
    /// Represents a factory of file list builders.
    /// </summary>
    public interface IUniformCopyOrMoveFileListBuilderFactory
    {
		bool AreParametersSupported(UniformBulkCopyOrMoveParameters parameters);

        bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder builder);

		int Priority { get; }
    }
}
