using JalvaDor.Contracts.Workspace.Sync;

namespace JalvaDor.Contracts.Workspace
{
	public class WorkspaceSaveParameters
	{
		/// <summary>
		/// Gets or sets the sync conflict resolution.
		/// </summary>
		/// <remarks>
		/// This value will be used if the sync conflict occurs during the saving operation.
		/// </remarks>
		public WorkspaceSyncConflictResolution? SyncConflictResolution { get; set; }
	}
}
