/*
 * Decides whether the directory-creation dialog can be offered for a project and parent node and,
 * if so, builds it. TryGetUI first asks the connection service whether the project is valid, then
 * asks that project's file system provider for the parent ID of the requested parent node. Only
 * when both checks pass does it create a CreateDirectoryDialog, fill its imports and pass it the
 * parameters. On any false return the out value stays null.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using DirectoryCreation;


/// <summary>
/// An implementation of the Directory Creation Bulk Operation UI factory.
/// </summary>
[Export(typeof(IDirectoryCreationUIFactory))]
internal sealed class DirectoryCreationUIFactory : IDirectoryCreationUIFactory
{
    #region Fields

    [Import]
    private IComponentCompositionService _componentCompositionService = null;
    [Import]
    private IAmazonConnectionService _cloudConnectionService = null;
    [Import]
    private IAmazonFileSystemService _fileSystemService = null;

    #endregion

    #region Methods

    /// <summary>
    /// Tries to get the <see cref="CreateDirectoryDialog"/>.
    /// </summary>
    public bool TryGetUI(DirectoryCreationParameters parameters, out object ui)
    {
        // Init locals.
        ui = null;

        // Check the project.
        if (!_cloudConnectionService.IsProjectValid(parameters.Project))
            return false;
        // The dialog is refused whenever the provider reports a parent ID for the given parent
        // node, so it is offered only for a parent whose own parent ID comes back null.
        if (_fileSystemService.GetProvider(parameters.Project).GetParentNodeID(parameters.ParentFileNodeID) != null)
            return false;

        // Create the UI.
        var view = new CreateDirectoryDialog();
        // The dialog is created with new rather than by the container, so its imports have to be
        // filled here, before the parameters are set and the view is handed out.
        _componentCompositionService.SatisfyImportsOnce(view);
        view.SetCreationParameters(parameters);
        ui = view;

        // Done.
        return true;
    }

    #endregion
}
