/*
 * Provides the bulk delete and bulk rename file list builders for FTP projects. Both factories
 * follow the same steps: they decline null parameters or a project the connection service rejects.
 * Otherwise they create a new builder, inject its imports through the composition service and
 * attach the parameters. Each successful call yields a separate builder instance.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Ftp.Contracts.Connection;

[Export(typeof(IDeletionFileListBuilderFactory))]
internal sealed class DeletionFileListBuilderFactory : IDeletionFileListBuilderFactory
{
    [Import]
    private IComponentCompositionService m_cs = null;

    [Import]
    private IFtpConnectionService m_ftpConnectionService = null;

    /// <summary>
    /// When the parameters are unsupported this returns false with a null builder. The out value is
    /// set to null first, so every path leaves it defined.
    /// </summary>
    public bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder fileListBuilder)
    {
        fileListBuilder = null;
        if (!AreParametersSupported(parameters))
            return false;

        fileListBuilder = new DeletionFileListBuilder();
        m_cs.SatisfyImportsOnce(fileListBuilder);

        fileListBuilder.Parameters = parameters;
        return true;
    }

    public bool AreParametersSupported(DeletionFileListBuilderParameters parameters)
    {
        if (parameters == null)
            return false;

        return m_ftpConnectionService.IsProjectValid(parameters.Project);
    }
}

[Export(typeof(IRenameFileListBuilderFactory))]
internal sealed class RenameFileListBuilderFactory : IRenameFileListBuilderFactory
{
    [Import]
    private IComponentCompositionService m_cs = null;

    [Import]
    private IFtpConnectionService m_ftpConnectionService = null;

    /// <summary>
    /// This follows the same flow as the deletion factory, but takes rename parameters and builds a
    /// rename list builder.
    /// </summary>
    public bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder fileListBuilder)
    {
        fileListBuilder = null;
        if (!AreParametersSupported(parameters))
            return false;

        fileListBuilder = new RenameFileListBuilder();
        m_cs.SatisfyImportsOnce(fileListBuilder);

        fileListBuilder.Parameters = parameters;
        return true;
    }

    public bool AreParametersSupported(RenameFileListBuilderParameters parameters)
    {
        if (parameters == null)
            return false;

        return m_ftpConnectionService.IsProjectValid(parameters.Project);
    }
}
