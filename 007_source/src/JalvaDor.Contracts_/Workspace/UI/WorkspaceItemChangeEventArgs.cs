using System;

namespace JalvaDor.Contracts.Workspace.UI
{
	/// <summary>
	/// Event arguments for the <see cref="IWorkspaceUIService.ItemChanged"/> event.
	/// </summary>
	public class WorkspaceItemChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WorkspaceItemChangeEventArgs"/> class.
		/// </summary>
		/// <param name="itemID">The identifier of the workspace item that has been changed.</param>
		public WorkspaceItemChangeEventArgs(Guid itemID)
		{
			ItemID = itemID;
		}

		/// <summary>
		/// Gets the identifier of the workspace item that has been changed.
		/// </summary>
		public Guid ItemID { get; private set; }
	}
}
