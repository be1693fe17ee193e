namespace JalvaDor.Contracts.Workspace.Sync.UI
{
	/// <summary>
	/// Provides parameters for the <see cref="IWorkspaceSyncUIService.SyncConflictResolutionDialog"/> method.
	/// </summary>
	public class WorkspaceSyncConflictUIParameters
	{
		/// <summary>
		/// Gets or sets the sync conflict type.
		/// </summary>
		public WorkspaceSyncConflictType Type { get; set; }

		/// <summary>
		/// Gets or sets the dialog owner.
		/// </summary>
		public object DialogOwner { get; set; }

		/// <summary>
		/// Gets or sets the name of the sync provider.
		/// </summary>
		public string ProviderName { get; set; }

		/// <summary>
		/// Gets or sets the user's resolution.
		/// A resolution should be set in the handler of the <see cref="IWorkspaceSyncUIService.SyncConflictResolutionDialog"/> method.
		/// </summary>
		public WorkspaceSyncConflictResolution? Resolution { get; set; }
	}
}
