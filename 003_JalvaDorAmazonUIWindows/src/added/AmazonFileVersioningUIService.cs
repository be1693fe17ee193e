// Missing from the first commit: the versioning UI (IAmazonFileVersioningUIService has no implementation):
// the versions window, the restoring of deleted objects under the operation UI, and the images of deleted items.
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using DirectoryCreation;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Operations;
using System.Windows;

[Export(typeof(IAmazonFileVersioningUIService))]
internal sealed class AmazonFileVersioningUIService : IAmazonFileVersioningUIService
{
    [Import]
    private IComponentCompositionService _compositionService = null;
    [Import]
    private System.Lazy<IOperationService> _operationService = null;
    [Import]
    private System.Lazy<IAmazonFileVersioningService> _fileVersioningService = null;
    [Import]
    private System.Lazy<IAmazonFileSystemService> _fileSystemService = null;
    [Import]
    private System.Lazy<IFileSystemMonitoringService> _fileSystemMonitoringService = null;

    public void ShowFileVersioningUI(AmazonFileVersioningUIConfiguration configuration)
    {
        var view = new FileVersionsView();
        _compositionService.SatisfyImportsOnce(view);
        view.SetConfiguration(configuration);
        view.Owner = Application.Current.MainWindow;
        view.ShowDialog();
    }

    public void ShowRestoreDeletedFilesUI(AmazonRestoreDeletedFilesUIConfiguration configuration)
    {
        _operationService.Value.ShowOperationUI(new OperationParameters<bool>
        {
            Type = OperationType.Save,
            CustomTitle = "Restoring deleted objects",
            AsyncWorker = () => Task.Run(() =>
            {
                _fileVersioningService.Value.RestoreDeletedFiles(new AmazonRestoreDeletedFilesConfiguration
                {
                    Project = configuration.Project,
                    FileSystemNodeIDs = configuration.FileSystemNodeIDs
                });
                return true;
            }),
            StoppedCallback = e =>
            {
                if (!e.IsSucceeded)
                    return;

                var provider = _fileSystemService.Value.GetProvider(configuration.Project);
                foreach (var parentID in configuration.FileSystemNodeIDs.Select(provider.GetParentNodeID).Distinct())
                {
                    _fileSystemMonitoringService.Value.RaiseFileSystemNodeChangeEvent(new FileSystemNodeChangedEventArgs
                    {
                        Project = configuration.Project,
                        FileNodeID = parentID,
                        ChangeType = FileSystemNodeChangeType.ContainerContentsChanged
                    });
                }
            }
        });
    }

    public object ShowDeletedObjectsButtonImage => ImageResources.GetBitmap5();

    public object GetDeletedFileImageByExtension(string extension, bool smallImage) => ImageResources.GetBitmap6();

    public object GetDeletedDirectoryImage(bool smallImage) => ImageResources.GetBitmap7();
}
