/*
 * Creates rename list builders for the local file system, but only for valid projects whose source
 * and target nodes share a path root. TryGetBuilder runs AreParametersSupported, composes a new
 * builder's imports through the composition service, and then assigns the parameters.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using System.ComponentModel.Composition;
using System.IO;

[Export(typeof(IRenameFileListBuilderFactory))]
internal sealed class RenameFileListBuilderFactory : IRenameFileListBuilderFactory
{
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private ILocalFileSystemService localFileSystemService;

    public bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder builder)
    {
        builder = null;
        if (!AreParametersSupported(parameters))
            return false;

        builder = new RenameFileListBuilder();
        // Imports are satisfied before Parameters is assigned.
        compositionService.SatisfyImportsOnce(builder);
        builder.Parameters = parameters;
        return true;
    }

    public bool AreParametersSupported(RenameFileListBuilderParameters parameters)
    {
        if (parameters == null)
            return false;
        // A project the local file system service rejects is unsupported, and no node lookups
        // happen.
        if (!localFileSystemService.IsProjectValid(parameters.Project))
            return false;

        var provider = (IFileSystemProvider)localFileSystemService.GetProvider();
        // Each node is looked up by ID with only its Path property requested.
        string sourcePath = provider.GetNodeByID(parameters.SourceFileNodeID, FileSystemNodeProperties.Path).Path;
        string targetPath = provider.GetNodeByID(parameters.TargetFileNodeID, FileSystemNodeProperties.Path).Path;
        // Roots are compared as exact strings. "C:\a\x.txt" and "D:\b\y.txt" give "C:\" and "D:\",
        // so the result is false; "c:\" against "C:\" also counts as different.
        if (Path.GetPathRoot(sourcePath) != Path.GetPathRoot(targetPath))
            return false;
        return true;
    }
}
