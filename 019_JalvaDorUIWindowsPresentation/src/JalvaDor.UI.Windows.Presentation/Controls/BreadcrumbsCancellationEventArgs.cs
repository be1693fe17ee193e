using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Delegate declaration for handling routed event <see cref="Breadcrumbs.CancelRecentPathsClick"/>.
	/// </summary>
	/// <param name="sender">The event sender.</param>
	/// <param name="e">Arguments of the event being raised.</param>
	public delegate void BreadcrumbsCancellationEventHandler(object sender, BreadcrumbsCancellationEventArgs e);
}
