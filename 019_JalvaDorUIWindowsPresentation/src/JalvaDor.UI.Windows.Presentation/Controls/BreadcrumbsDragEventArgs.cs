namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Delegate to handle drag events raised by the breadcrumbs control.
	/// </summary>
	/// <param name="sender">The event sender.</param>
	/// <param name="e">Arguments of the event being raised.</param>
	public delegate void BreadcrubmsDragEventHandler(object sender, BreadcrubmsDragEventArgs e);
}
