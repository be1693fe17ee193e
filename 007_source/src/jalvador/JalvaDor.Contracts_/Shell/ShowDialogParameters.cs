namespace JalvaDor.Contracts.Shell
{
	/// <summary>
	/// Parameters for the <see cref="Shell.ShellOperationService.ShowDialogHandler"/> event.
	/// </summary>
	public class ShowDialogParameters
	{
		/// <summary>
		/// The dialog to show.
		/// </summary>
		public object Dialog { get; set; }

		/// <summary>
		/// The dialog owner.
		/// </summary>
		public object DialogOwner { get; set; }
	}
}
