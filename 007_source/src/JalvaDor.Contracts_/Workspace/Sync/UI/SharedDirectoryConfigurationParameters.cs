namespace JalvaDor.Contracts.Workspace.Sync.UI
{
	/// <summary>
	/// Provides parameters for the <see cref="IWorkspaceSyncUIService.ShowSharedDirectoryConfigurationDialog"/> method.
	/// </summary>
	public class SharedDirectoryConfigurationParameters
	{
		/// <summary>
		/// Gets or sets the dialog owner.
		/// </summary>
		public object DialogOwner { get; set; }

		/// <summary>
		/// Gets or sets the directory selected by the user.
		/// </summary>
		public string SelectedDirectoryPath { get; set; }
	}
}
