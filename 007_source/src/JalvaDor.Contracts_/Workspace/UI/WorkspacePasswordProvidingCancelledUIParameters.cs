namespace JalvaDor.Contracts.Workspace.UI
{
	/// <summary>
	/// Provides the context for showing dialog window that suggests the user to close workspace
	/// or to reload it if the password providing has been cancelled.
	/// </summary>
	public class WorkspacePasswordProvidingCancelledUIParameters
	{
		/// <summary>
		/// Gets or sets the dialog owner.
		/// </summary>
		public object DialogOwner { get; set; }

		/// <summary>
		/// Gets or sets the workspace loading context for which a question about password providing has been asked.
		/// </summary>
		public WorkspaceLoadingContext Context { get; set; }

		/// <summary>
		/// Gets or sets the password input resolution (e.g. the answer of the user).
		/// </summary>
		/// <remarks>If result has not been set the default resolution is <see cref="WorkspacePasswordProvidingCancelledResolution.Retry"/>.</remarks>
		public WorkspacePasswordProvidingCancelledResolution Resolution { get; set; }
	}
}
