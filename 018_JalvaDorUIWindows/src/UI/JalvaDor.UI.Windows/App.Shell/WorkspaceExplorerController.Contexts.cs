// Missing from the first commit: the bodies of WorkspaceExplorerController's nested helper classes (declared at the end of
// WorkspaceExplorerController.cs), written from their uses there.
using System.Windows;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.UI;

namespace App.Shell
{
  internal sealed partial class WorkspaceExplorerController
  {
    private sealed partial class FileDragContext
    {
      public bool CanImport(ICloudConnectionImportProvider provider)
      {
        return provider.IsDataObjectSupported(dragArgs.Data, out connectionName);
      }
    }

    private sealed partial class FileDropContext
    {
      public bool CanImport(ICloudConnectionImportProvider provider)
      {
        return provider.IsDataObjectSupported(dropArgs.Data, out importedName);
      }
    }

    // saved: the save met a sync conflict (syncItemId names the sync provider); saveAllowed: the resolved save went through.
    private sealed partial class SaveWorkflowState
    {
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

      public bool IsSyncProvider(ISynchronizedStorageProvider provider)
      {
        return provider.ID == syncItemId;
      }

      public bool SaveResolved()
      {
        controller.workspaceService.Save(saveParameters);
        return true;
      }

      public void OnResolvedSaveStopped(OperationStopEventArgs<bool> e)
      {
        saveAllowed = !e.IsCancelled && e.ErrorException == null && e.Result;
      }
    }

    private sealed partial class ItemLookupContext
    {
      public bool IsTargetProvider(ICloudUIProvider provider)
      {
        return provider.Item.ID == targetItem.ID;
      }
    }

    private sealed partial class ItemRemovalContext
    {
      public bool IsRemovedItemProvider(ICloudUIProvider provider)
      {
        return provider.Item.ID == removedItem.ID;
      }

      public void CollectProvider(ICloudUIProvider provider)
      {
        providersToRemove.Add(provider);
      }

      // Shows the renamed item again: its nodes leave the tree and come back under the same parent.
      public void RefreshProvider(ICloudUIProvider provider)
      {
        controller.RemoveItemUI(removedItem, true);
        controller.AddItemUI(removedItem, removedItem.Parent, true);
      }
    }

    private sealed partial class PasswordCancelContext
    {
      // Without the password the workspace can't be opened: try again, or start a new workspace, or give up.
      public void OnCancelled()
      {
        MessageBoxResult answer = MessageBox.Show(cancelParameters.DialogOwner as Window ?? Application.Current.MainWindow,
          "The workspace cannot be opened without its password.\n\nYes: enter the password again.\nNo: start a new, empty workspace.\nCancel: close.",
          "Workspace password", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
        cancelParameters.Resolution = answer == MessageBoxResult.Yes ? WorkspacePasswordProvidingCancelledResolution.Retry
          : answer == MessageBoxResult.No ? WorkspacePasswordProvidingCancelledResolution.CreateNew
          : WorkspacePasswordProvidingCancelledResolution.Cancel;
      }
    }
  }
}
