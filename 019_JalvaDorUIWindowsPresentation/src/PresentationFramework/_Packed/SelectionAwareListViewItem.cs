/*
 * A list view item that ignores mouse enter. When it is already selected and no Shift or Ctrl key
 * is down, it skips the base press handling on mouse down and runs it on mouse up instead; every
 * other click goes straight to the base handlers.
 */
using System.Windows.Controls;
using System.Windows.Input;

internal sealed class SelectionAwareListViewItem : ListViewItem
{
	protected override void OnMouseEnter(MouseEventArgs e)
	{
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		if (!base.IsSelected || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.RightCtrl))
		{
			base.OnMouseLeftButtonDown(e);
		}
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		if (!base.IsSelected || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.RightCtrl))
		{
			base.OnMouseLeftButtonUp(e);
		}
		else
		{
			base.OnMouseLeftButtonDown(e);
		}
	}
}
