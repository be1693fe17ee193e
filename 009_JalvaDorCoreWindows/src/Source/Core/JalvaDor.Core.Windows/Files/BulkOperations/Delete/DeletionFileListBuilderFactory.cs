/*
 * Creates deletion file list builders for projects that the local file system service accepts.
 * TryGetBuilder first runs the AreParametersSupported check. It then builds a fresh builder, has
 * the composition service fill its imports and assigns the parameters. Null or unsupported
 * parameters give false with a null builder.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.Local;

[Export(typeof(IDeletionFileListBuilderFactory))]
internal sealed class DeletionFileListBuilderFactory : IDeletionFileListBuilderFactory
{
    #region fields

    /// <summary>
    /// Service property.
    /// </summary>
    [Import]
    private JalvaDor.Contracts.ComponentModel.Composition.IComponentCompositionService _serviceProperty;

    /// <summary>
    /// Service property.
    /// </summary>
    [Import]
    private ILocalFileSystemService _serviceProperty2;

    #endregion

    #region constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="DeletionFileListBuilderFactory"/> class.
    /// </summary>
    public DeletionFileListBuilderFactory()
    {
    }

    #endregion

    #region IDeletionFileListBuilderFactory

    /// <inheritdoc/>
    public bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder builder)
    {
        // The out value must be set on every path, so it starts as null for the false returns.
        builder = null;

        if (!this.AreParametersSupported(parameters))
        {
            return false;
        }

        builder = new DeletionFileListBuilder();
        // Imports are satisfied before Parameters is set, so the builder already has its services
        // when it receives parameters.
        this._serviceProperty.SatisfyImportsOnce(builder);
        builder.Parameters = parameters;
        return true;
    }

    /// <inheritdoc/>
    public bool AreParametersSupported(DeletionFileListBuilderParameters parameters)
    {
        if (parameters == null)
        {
            return false;
        }

        // Support depends only on the project, as judged by the local file system service.
        return this._serviceProperty2.IsProjectValid(parameters.Project);
    }

    #endregion
}
