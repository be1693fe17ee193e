/*
 * Decides whether a uniform bulk copy can be handled here and, if it can, returns the default file
 * list builder from the bulk operations service. TryGetBuilder runs AreParametersSupported first.
 * That check accepts only copy operations onto a valid target project where either both projects
 * are equal, or the target is not development storage and the source can produce a public link.
 * When the projects match, a null annotation is written into the parameters before the builder is
 * requested.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

[Export(typeof(IUniformCopyOrMoveFileListBuilderFactory))]
internal sealed class UniformCopyOrMoveFileListBuilderFactory2 : IUniformCopyOrMoveFileListBuilderFactory
{
    /// <inheritdoc />
    public int Priority => 0;

    /// <inheritdoc />
    public bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder? builder)
    {
        // The out parameter is assigned up front so the false path still returns a defined null.
        builder = null;
        if (!AreParametersSupported(parameters))
        {
            return false;
        }

        // The annotation is written before the default builder is requested from these same
        // parameters, so the builder is created with it already present.
        if (parameters.SourceProject.Equals(parameters.TargetProject))
        {
            //
            // If project isn't changed, then no confirmation is required.
            //
            parameters.Annotations[StringLookup.GetString(988786121)] = null;
        }

        builder = m_BulkOperationsService.Value.GetDefaultUniformCopyOrMoveFileListBuilder(parameters);
        return true;
    }

    /// <inheritdoc />
    public bool AreParametersSupported(UniformBulkCopyOrMoveParameters parameters)
    {
        //
        // Sanity check.
        //
        if (parameters == null || parameters.OperationType != UniformBulkOperationType.Copy)
            return false;

        // Example: with a valid target, different source and target projects, and a development
        // storage target, the result is false without the public link service being asked. Move
        // operations never reach this point because the sanity check rejects them.
        return m_AzureConnectionService.IsProjectValid(parameters.TargetProject) &&
            //
            // Either both sides belong to the same account,
            //
            (parameters.SourceProject.Equals(parameters.TargetProject) ||
            //
            // or the target is not the development storage
            //
             (!m_AzureConnectionService.GetConnectionData(parameters.TargetProject).IsDevelopmentStorage &&
             //
             // and the source can be reached by a public link.
             //
             m_PublicLinkService.CanGetPublicLink(parameters.SourceProject, parameters.SourceServiceName)));
    }

    #region Imports

    /// <summary>
    /// The Lazy wrapper defers resolving the bulk operations service until a builder is actually
    /// requested.
    /// </summary>
    [Import]
    private System.Lazy<IFileBulkOperationsService> m_BulkOperationsService = default!;

    [Import]
    private JalvaDor.Azure.Contracts.Connection.IAzureConnectionService m_AzureConnectionService = default!;

    [Import]
    private JalvaDor.Contracts.Files.PublicLink.IFilePublicLinkService m_PublicLinkService = default!;

    #endregion
}
