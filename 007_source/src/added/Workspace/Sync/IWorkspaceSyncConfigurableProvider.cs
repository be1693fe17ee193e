// Missing from the first commit: written from its caller (018 SyncStorageSelectionWindow), which lets a sync place
// that needs settings (e.g. the folder to sync through) ask for them before it is chosen.
namespace JalvaDor.Contracts.Workspace.Sync
{
    public interface IWorkspaceSyncConfigurableProvider
    {
        /// <summary>Shows the provider's settings; false when the user cancelled them.</summary>
        bool Configure(WorkspaceSyncProviderConfigurationParameters parameters);
    }
}
