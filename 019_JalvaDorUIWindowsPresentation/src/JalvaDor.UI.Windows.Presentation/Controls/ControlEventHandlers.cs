using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Delegate to handle the beginning of a mouse selection.
	/// </summary>
	/// <param name="d">The object where the selection begins.</param>
	/// <param name="e">Arguments of the event being raised.</param>
	public delegate void MouseSelectionBeginEventHandler(DependencyObject d, MouseSelectionBeginEventArgs e);

	/// <summary>
	/// Delegate to handle a change of a tab item's position.
	/// </summary>
	/// <param name="sender">The event sender.</param>
	/// <param name="e">Arguments of the event being raised.</param>
	public delegate void TabItemPositionChangedEventHandler(object sender, TabItemPositionChangedEventArgs e);
}
