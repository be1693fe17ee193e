namespace JalvaDor.Contracts.Workspace.Sync
{
    /// <summary>
    /// Provides the context information for the <see cref="IWorkspaceSyncService.Configuration"/> method.
    /// </summary>
    public class WorkspaceSyncConfigurationParameters
    {
        /// <summary>
        /// Gets or sets the dialog owner.
        /// </summary>
        public object DialogOwner { get; set; }

        /// <summary>
        /// Gets or sets the value which is equlas to <c>true</c> if user chose to cancel synchronization; <c>false</c> otherwise.
        /// </summary>
        public bool CancelSynchronization { get; set; }
    }
}
