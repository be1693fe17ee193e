// Missing from the first commit: the four Dialogs.FileOperations dialogs that FileOperationsUIControl creates, gives an
// owner, composes and shows, written from it and from the callers of IFileOperationsUIControlService (the file views, the
// file manager, FileOpeningService). Each asks what the operation needs (unless told to start without asking: the
// target, the new name, the confirmation of a deletion), then runs the bulk operation of JalvaDor.Core under its
// progress window and reports the end to the parameters' completion delegate. The rename is RenameCommand's
// (RenameCommand.cs), the creation of a folder CreateDirectoryOperation's (PropertyValueEditorHost.cs).
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs.FileOperations
{
    /// <summary>Copies or moves files: the target (BulkCopyOrMoveWindow), then the progress.</summary>
    internal sealed class CopyOrMoveUIDialog
    {
        private readonly CopyOrMoveUIParameters parameters;

        [Import]
        private IFileBulkOperationsService bulkOperationsService = null;

        [Import]
        private IFileBulkOperationsUIService bulkOperationsUIService = null;

        public CopyOrMoveUIDialog(CopyOrMoveUIParameters parameters)
        {
            this.parameters = parameters;
        }

        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            var operation = parameters.OperationParameters;

            if (!parameters.StartWithoutDialog)
            {
                var window = (Window)bulkOperationsUIService.GetUniformBulkCopyOrMoveUI(operation);
                FileOperationWindows.SetOwner(window, Owner);
                if (window.ShowDialog() != true)
                {
                    parameters.CompletionDelegate?.Invoke(new CopyOrMoveCompletionArguments());
                    return false;
                }
            }

            var builder = bulkOperationsService.GetUniformCopyOrMoveFileListBuilder(operation);
            var controller = bulkOperationsService.GetBulkOperationController(builder);

            // before the progress window follows the controller: its title and the folder its paths are relative to
            controller.PhaseChanging += (sender, e) =>
            {
                if (e.NewPhase != FileBulkOperationControllerPhases.Operation)
                    return;
                var annotations = controller.GetOperationAgent().Parameters.Annotations;
                if (parameters.UITitleOverride != null)
                    annotations[ResourceStrings.GetString(1711085366)] = parameters.UITitleOverride;
                if (operation.SourceBaseContainerNodeID != null)
                    annotations[ResourceStrings.GetString(1711084012)] = operation.SourceBaseContainerNodeID;
            };
            controller.Stopped += (sender, e) => parameters.CompletionDelegate?.Invoke(new CopyOrMoveCompletionArguments
            {
                Succeeded = e.Reason == FileBulkOperationControllerStopReason.Completed,
                OperationStarted = e.Phase == FileBulkOperationControllerPhases.Operation,
                CreatedNodeIDs = e.CompletedOperations?.Where(o => o.TargetLocation != null).Select(o => o.TargetLocation.FileSystemNodeID).ToArray()
            });

            var progress = (Window)bulkOperationsUIService.GetBulkOperationUI(controller);
            FileOperationWindows.SetOwner(progress, Owner);
            DialogDisplay.Show(progress, parameters.UIDelayAllowed);
            controller.Start();
            return true;
        }
    }

    /// <summary>Renames a file or folder: RenameCommand asks the new name (RenameFileListUI) and runs the rename.</summary>
    internal sealed class RenameUIDialog
    {
        private readonly RenameUIParameters parameters;

        [Import]
        private IComponentCompositionService compositionService = null;

        public RenameUIDialog(RenameUIParameters parameters)
        {
            this.parameters = parameters;
        }

        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            var command = new RenameCommand();
            compositionService.SatisfyImportsOnce(command);
            command.SetParameters(parameters);
            command.StartRename();
            return true;
        }
    }

    /// <summary>Deletes files and folders: the confirmation, then the progress.</summary>
    internal sealed class DeleteUIDialog
    {
        private const string ToRecycleBinKey = "ToRecycleBin";

        private readonly DeleteUIParameters parameters;

        [Import]
        private IFileBulkOperationsService bulkOperationsService = null;

        [Import]
        private IFileBulkOperationsUIService bulkOperationsUIService = null;

        [Import]
        private IFileSystemProviderService providerService = null;

        [Import]
        private Lazy<IFileSystemMonitoringService> monitoringService = null;

        [Import]
        private IMessageBoxService messageBoxService = null;

        public DeleteUIDialog(DeleteUIParameters parameters)
        {
            this.parameters = parameters;
        }

        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            var provider = providerService.GetProvider(parameters.Project, parameters.ServiceName);
            var nodeIDs = parameters.FileNodeIDs ?? new string[0];

            string question = parameters.ConfirmationTextOverride;
            if (question == null)
            {
                var node = nodeIDs.Length == 1 ? provider.GetNodeByID(nodeIDs[0], FileSystemNodeProperties.Name) : null;
                question = node != null ? string.Format("Delete \"{0}\"?", node.Name) : string.Format("Delete these {0} items?", nodeIDs.Length);
            }
            if (messageBoxService.Show(Owner, question, "Delete", MessageBoxUIButton.YesNo, MessageBoxUIImage.Warning) != MessageBoxUIResult.Yes)
            {
                parameters.CompletionDelegate?.Invoke(new DeleteCompletionArguments { IsCancelled = true });
                return false;
            }

            var builderParameters = new DeletionFileListBuilderParameters
            {
                Project = parameters.Project,
                ServiceName = parameters.ServiceName,
                FilesNodeIDs = nodeIDs
            };
            builderParameters.Annotations.MergeWith(parameters.Annotations);
            if (parameters.DeleteToRecycleBin)
                builderParameters.Annotations[ToRecycleBinKey] = true;

            var builder = bulkOperationsService.GetDeletionFileListBuilder(builderParameters);
            var controller = bulkOperationsService.GetBulkOperationController(builder);
            controller.Stopped += (sender, e) =>
            {
                if (e.Reason == FileBulkOperationControllerStopReason.Completed && !parameters.DoNotRaiseRefreshContainerEvent && !(provider is ILocalFileSystemProvider))
                {
                    foreach (var nodeID in nodeIDs)
                        monitoringService.Value.RaiseFileSystemNodeChangeEvent(new FileSystemNodeChangedEventArgs { ChangeType = FileSystemNodeChangeType.Removed, Project = parameters.Project, FileNodeID = nodeID });
                }
                parameters.CompletionDelegate?.Invoke(new DeleteCompletionArguments
                {
                    Succeeded = e.Reason == FileBulkOperationControllerStopReason.Completed,
                    IsCancelled = e.Reason == FileBulkOperationControllerStopReason.Canceled,
                    OperationStarted = e.Phase == FileBulkOperationControllerPhases.Operation
                });
            };

            var progress = (Window)bulkOperationsUIService.GetBulkOperationUI(controller);
            FileOperationWindows.SetOwner(progress, Owner);
            DialogDisplay.Show(progress, parameters.UIDelayAllowed);
            controller.Start();
            return true;
        }
    }

    /// <summary>Creates a folder: CreateDirectoryOperation asks its name (DirectoryCreationUI) and runs the creation.</summary>
    internal sealed class CreateDirectoryUIDialog
    {
        private readonly CreateDirectoryUIParameters parameters;

        [Import]
        private IComponentCompositionService compositionService = null;

        public CreateDirectoryUIDialog(CreateDirectoryUIParameters parameters)
        {
            this.parameters = parameters;
        }

        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            var operation = new CreateDirectoryOperation();
            compositionService.SatisfyImportsOnce(operation);
            operation.SetParameters(parameters);
            operation.Run();
            return true;
        }
    }

    internal static class FileOperationWindows
    {
        /// <summary>Opens a window over its owner, or in the middle of the screen when there is none.</summary>
        public static void SetOwner(Window window, Window owner)
        {
            window.Owner = owner;
            if (owner == null)
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
