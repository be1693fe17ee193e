/*
 * Offers the default uniform builder for bulk copies whose source project is a valid Azure
 * connection. It marks the parameters with an annotation and then delegates to the bulk operations
 * service.
 */
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using System;
using System.ComponentModel.Composition;
using System.Text;

[Export(typeof(IUniformCopyOrMoveFileListBuilderFactory))]
internal sealed class BulkCopyOrMoveBuilderFactory : IUniformCopyOrMoveFileListBuilderFactory
{
    [Import]
    private Lazy<IFileBulkOperationsService> m_FileBulkOperationsService = null;

    public int Priority => 0;

    public bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder builder)
    {
        builder = null;

        if (!AreParametersSupported(parameters))
            return false;

        // Only the key matters here, since the value is null; this changes the caller's parameters
        // object before the builder is made.
        parameters.Annotations[StringLookup.GetString(988786121)] = null;

        builder = m_FileBulkOperationsService.Value.GetDefaultUniformCopyOrMoveFileListBuilder(parameters);
        return true;
    }

    [Import]
    private IAzureConnectionService m_ConnectionService = null;

    /// <summary>
    /// Only Copy qualifies; a move, a null argument or an invalid source project makes
    /// TryGetBuilder return false with a null builder.
    /// </summary>
    public bool AreParametersSupported(UniformBulkCopyOrMoveParameters parameters) =>
        !(parameters is null) &&
        parameters.OperationType == UniformBulkOperationType.Copy &&
        m_ConnectionService.IsProjectValid(parameters.SourceProject);
}
