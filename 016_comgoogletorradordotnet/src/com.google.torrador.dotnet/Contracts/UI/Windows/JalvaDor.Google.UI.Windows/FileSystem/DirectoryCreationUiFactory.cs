using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.FileSystem;

/// <summary>
///   Provides directory creation UI service factories.
/// </summary>
[Export(typeof(IDirectoryCreationUIFactory))]
internal sealed class DirectoryCreationUiFactory : IDirectoryCreationUIFactory
{
    
    [Import]
    private IComponentCompositionService compositionService;
    
    [Import]
    private IGoogleConnectionService connectionService;

    [Import]
    private IGoogleFileSystemService fileSystemService;

    /// <summary>
    /// Creates an instance of the directory creation UI factory.
    /// </summary>
    public DirectoryCreationUiFactory()
    {
    }

    /// <summary>
    /// Tries to get directory creation UI.
    /// </summary>
    /// <param name="parameters">
    /// A directory creation parameters.
    /// </param>
    /// <param name="ui">
    /// An output parameter for an UI object.
    /// </param>
    /// <returns>
    /// True if an UI object is successfully created, false otherwise.
    /// </returns>
    public bool TryGetUI(DirectoryCreationParameters parameters, out object ui)
    {
        ui = null;

        // handle only Google Cloud-specific file system projects
        if (!connectionService.IsProjectValid(parameters.Project))
            return false;

        // do not handle directories below the top level
        var parentNodeID = ((IFileSystemProvider)fileSystemService.GetProvider(parameters.Project)).GetParentNodeID(parameters.ParentFileNodeID);
        if (parentNodeID != null)
            return false;

        CloudConnection.DirectoryCreationDialog dialog = new CloudConnection.DirectoryCreationDialog();
        compositionService.SatisfyImportsOnce(dialog);
        dialog.mv(parameters);
        ui = dialog;

        return true;
    }
}
