// The rest of WorkspaceExplorerController (UI/JalvaDor.UI.Windows/App.Shell/WorkspaceExplorerController.cs): the
// bodies of the small contexts its lambdas were compiled into, and the options of the connection type picker.
using System.Windows;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.UI;
using Dialogs;

namespace App.Shell
{
    internal sealed partial class WorkspaceExplorerController
    {
        private sealed partial class FileDragContext
        {
            /// <summary>Whether the provider imports a connection from the dragged data.</summary>
            public bool CanImport(ICloudConnectionImportProvider provider) => provider.IsDataObjectSupported(dragArgs.Data, out connectionName);
        }

        private sealed partial class FileDropContext
        {
            public bool CanImport(ICloudConnectionImportProvider provider) => provider.IsDataObjectSupported(dropArgs.Data, out importedName);
        }

        private sealed partial class SaveWorkflowState
        {
            /// <summary>Saves the workspace; a sync conflict is kept (saved, with the sync place) for the user to resolve.</summary>
            public object Save()
            {
                try
                {
                    controller.workspaceService.Save(saveParameters);
                }
                catch (WorkspaceSyncConflictException e)
                {
                    saved = true;
                    syncItemId = e.SyncProviderID;
                }
                return null;
            }

            public bool IsSyncProvider(ISynchronizedStorageProvider provider) => provider.ID == syncItemId;

            /// <summary>Saves the workspace with the conflict's resolution.</summary>
            public bool SaveResolved()
            {
                controller.workspaceService.Save(saveParameters);
                return true;
            }

            public void OnResolvedSaveStopped(OperationStopEventArgs<bool> e)
            {
                saveAllowed = e.IsSucceeded && e.Result;
            }
        }

        private sealed partial class ItemLookupContext
        {
            public bool IsTargetProvider(ICloudUIProvider provider) => provider.Item.ID == targetItem.ID;
        }

        private sealed partial class ItemRemovalContext
        {
            public bool IsRemovedItemProvider(ICloudUIProvider provider) => provider.Item.ID == removedItem.ID;

            public void CollectProvider(ICloudUIProvider provider) => providersToRemove.Add(provider);

            /// <summary>Applies the item's changes to the provider and shows its node again (its new name or place), or builds its UI again when the provider asks.</summary>
            public void RefreshProvider(ICloudUIProvider provider)
            {
                provider.ApplyItemChanges(removedItem, out bool needToReloadUI);
                if (needToReloadUI)
                {
                    controller.RemoveItemUI(removedItem, false);
                    controller.AddItemUI(removedItem, removedItem.Parent, false);
                }
                else
                    controller.cloudExplorer.RefreshNode(provider.CloudExplorerNodeProvider.ProviderNodeID);
            }
        }

        private sealed partial class PasswordCancelContext
        {
            /// <summary>The workspace's password was not given: asks whether to try again, create a new workspace or cancel.</summary>
            public void OnCancelled()
            {
                var window = new PasswordPromptWindow();
                var owner = cancelParameters.DialogOwner as Window;
                if (owner != null && owner.IsVisible)
                    window.Owner = owner;
                window.ShowDialog();
                cancelParameters.Resolution = window.GetResolution() ?? WorkspacePasswordProvidingCancelledResolution.Cancel;
            }
        }
    }
}

namespace Dialogs
{
    /// <summary>The connection types offered for a new connection, and the one chosen.</summary>
    internal sealed class NewProjectOptions
    {
        private ICloudSupportProvider[] providers;
        private string selectedCloudTypeID;

        public ICloudSupportProvider[] GetProviders() => providers;

        public void SetProviders(ICloudSupportProvider[] value) => providers = value;

        public string GetSelectedCloudTypeID() => selectedCloudTypeID;

        public void SetSelectedCloudTypeID(string value) => selectedCloudTypeID = value;
    }
}
