using JalvaDor.Contracts.Projects;
using System.Security;

namespace JalvaDor.Contracts.Workspace.UI
{
	/// <summary>
	/// Provides parameters for the <see cref="IWorkspaceUIService.ShowPasswordProvidingDialog"/> method.
	/// </summary>
	public class WorkspacePasswordProvidingUIParameters
	{
		/// <summary>
		/// Gets or sets the dialog owner.
		/// </summary>
		public object DialogOwner { get; set; }

		/// <summary>
		/// Gets or sets the workspace for which password is input.
		/// </summary>
		/// <remarks>This parameters is required and cannot be <c>null</c>.</remarks>
		public ISolution CurrentWorkspace { get; set; }

		/// <summary>
		/// Gets or sets the workspace loading context.
		/// </summary>
		/// <remarks>This parameters is required and cannot be <c>null</c>.</remarks>
		public WorkspaceLoadingContext Context { get; set; }

		/// <summary>
		/// Gets or sets the workspace synchronization with which password is associated.
		/// </summary>
		/// <remarks>This parameter is required and cannot be <c>null</c>.</remarks>
		public string SyncProviderName { get; set; }

		/// <summary>
		/// Gets or sets the value indicating that the <see cref="WorkspacePasswordProvidingUIService.ShowPasswordProvidingDialog"/> should use <see cref="Password"/> property as a provided password.
		/// </summary>
		public bool UseProvidedPassword { get; set; }

		/// <summary>
		/// Gets or sets the value which is equals to <c>true</c> if remember password option should be shown; <c>false</c> otherwise.
		/// </summary>
		public bool ShowRememberPasswordOption { get; set; }

		/// <summary>
		/// Gets or sets the value which is equals to <c>true</c> if password should remembered as well; <c>false</c> otherwise.
		/// This value is set by the dialog.
		/// </summary>
		public bool RememberPassword { get; set; } = false;

		/// <summary>
		/// Gets or sets the password input by the user.
		/// </summary>
		public SecureString Password { get; set; }
	}
}
