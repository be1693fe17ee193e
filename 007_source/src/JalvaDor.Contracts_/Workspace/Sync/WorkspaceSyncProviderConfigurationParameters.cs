namespace JalvaDor.Contracts.Workspace.Sync
{
    /// <summary>
    /// Provides the context information for the
    /// <see cref="IWorkspaceSyncService.ProviderConfiguration"/> method.
    /// </summary>
    public class WorkspaceSyncProviderConfigurationParameters
    {
        /// <summary>
        /// Gets or sets the dialog owner.
        /// </summary>
        public object DialogOwner { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates that the provider configuration per subscriber model should reset the configuration.
        /// </summary>
        public bool ResetConfiguration { get; set; }
    }
}
