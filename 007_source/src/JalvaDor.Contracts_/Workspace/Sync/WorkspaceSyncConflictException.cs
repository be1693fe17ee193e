using System;

namespace JalvaDor.Contracts.Workspace.Sync
{
	/// <summary>
	/// Encapsulates information about the synchronization conflict.
	/// </summary>
	public class WorkspaceSyncConflictException : Exception
	{
		/// <summary>
		/// Initializes a new instance of <see cref="WorkspaceSyncConflictException"/> class.
		/// </summary>
		/// <param name="syncProviderID">Sync Provider ID.</param>
		public WorkspaceSyncConflictException(Guid syncProviderID)
		{
			SyncProviderID = syncProviderID;
		}

		/// <summary>
		/// Gets the sync provider unique ID.
		/// </summary>
		public Guid SyncProviderID { get; private set; }
	}
}
