namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Defines a state an instance of BreadcrumbsControl can be in. Transition between states is dependent on user interaction.
	/// </summary>
	public enum BreadcrumbsControlState
	{
		/// <summary>
		/// Default. Normal control state.
		/// </summary>
		PathEditor,
		/// <summary>
		/// Shows a pop up control listing all the visited past (and their Breadcrumbs) and allows navigation between them.
		/// </summary>
		RecentPathsPopup,
		Inactive
	}

	/// <summary>
	/// Identifies the part of the breadcrumbs control a path belongs to.
	/// </summary>
	public enum BreadcrumbsPathControlType
	{
		PathEditor,
		BreadcrumbItem,
		Header
	}
}
