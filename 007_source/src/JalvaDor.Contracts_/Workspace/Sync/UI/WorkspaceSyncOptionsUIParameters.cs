using System;

namespace JalvaDor.Contracts.Workspace.Sync.UI
{
    /// <summary>
	/// Provides the parameters for the <see cref="IWorkspaceSyncUIService.ShowSyncOptionsDialog"/> method.
	/// </summary>
	public class WorkspaceSyncOptionsUIParameters
    {
        /// <summary>
        /// Gets or sets the dialog owner.
        /// </summary>
        public object DialogOwner { get; set; }

        /// <summary>
        /// Gets or sets the array of available sync provider IDs that can be used to fill available
        /// provider drop down box.
        /// </summary>
        public Guid[] AvailableProviderIDs { get; set; }

        /// <summary>
        /// Gets or sets the currently selected provider ID.
        /// </summary>
        public Guid? SelectedProviderID { get; set; } = null;

        /// <summary>
        /// Gets or sets the value which is equals to <c>true</c> if the selected provider needs synchronization.
        /// </summary>
        public bool? SelectedProviderConfigurationChanged { get; set; } = null;
    }
}
