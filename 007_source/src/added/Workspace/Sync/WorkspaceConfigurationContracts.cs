// Missing from the first commit: written from their implementers (008 WorkspaceManager, 018 WorkspaceSyncUIService) and callers.
using JalvaDor.Contracts.Workspace.Encryption;
using JalvaDor.Contracts.Workspace.Sync.UI;

namespace JalvaDor.Contracts.Workspace.Sync
{
    /// <summary>Turns the workspace sync on (through a synced folder) or off.</summary>
    public interface IWorkspaceSyncConfigurationService
    {
        void ShowConfigurationUI(WorkspaceSyncConfigurationParameters parameters);
    }
}

namespace JalvaDor.Contracts.Workspace.Encryption
{
    /// <summary>Sets, changes or removes the workspace password.</summary>
    public interface IWorkspaceEncryptionConfigurationService
    {
        void ShowConfigurationUI(WorkspaceEncryptionConfigurationParameters parameters);
    }
}

namespace JalvaDor.Contracts.Workspace.Sync.UI
{
    /// <summary>The sync dialogs: where to sync through, and how to resolve a conflict.</summary>
    public interface IWorkspaceSyncUIService
    {
        void ShowSyncOptionsUI(WorkspaceSyncOptionsUIParameters parameters);
        void ShowSyncConflictUI(WorkspaceSyncConflictUIParameters parameters);
    }
}
