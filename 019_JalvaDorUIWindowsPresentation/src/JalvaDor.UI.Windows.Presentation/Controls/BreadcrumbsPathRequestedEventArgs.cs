using System;
using JalvaDor.UI.Windows.Utilities.Events;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Delegate to handle breadcrumbs path request events, raised by a <see cref="Breadcrumbs" /> control
	/// when the shape of the path is required based on its current state (RootLevel, RootPath, etc.)
	/// which tipically happens on transition from <see cref="BreadcrumbsControlState.PathEditor" /> to <see cref="BreadcrumbsControlState.RecentPathsPopup" />.
	/// The subscriber should respond to such event by populating the <see cref="BreadcrubmsPathRequestedEventArgs"/> object with the path entries to display.
	/// </summary>
	/// <param name="sender">The event sender.</param>
	/// <param name="e">Arguments of the event being raised.</param>
	public delegate void BreadcrubmsPathRequestedEventHandler(object sender, BreadcrubmsPathRequestedEventArgs e);
}
