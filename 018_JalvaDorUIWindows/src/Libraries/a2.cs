/*
 * Hyperlink that also raises Click for a middle-button press and release, and that raises Click as
 * MouseButtonEventArgs carrying the mouse data for left clicks. A middle press focuses the link,
 * captures the mouse and sets a private pressed flag. The matching release clears the flag and
 * raises ClickEvent only if the pointer is still over the link, so a press that is dragged off
 * does not click. For left clicks, OnMouseLeftButtonUp keeps its args only for the duration of the
 * base call, so that OnClick can reuse them.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Dialogs
{
	internal sealed class MiddleClickHyperlink : Hyperlink
	{
		public MiddleClickHyperlink()
		{
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			// The base handler has already run; a disabled link just ignores middle presses.
			if (!base.IsEnabled)
			{
				return;
			}
			if (e.ChangedButton == MouseButton.Middle)
			{
				MiddleClickHyperlink.HandleMiddleButtonDown(this, e);
			}
		}

		private static void HandleMiddleButtonDown(object sender, MouseButtonEventArgs e)
		{
			IInputElement inputElement = (IInputElement)sender;
			DependencyObject dependencyObject = (DependencyObject)sender;
			inputElement.Focus();
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				// Capture makes the matching release reach this element even if the pointer leaves
				// it.
				Mouse.Capture(inputElement);
				if (inputElement.IsMouseCaptured)
				{
					if (e.ButtonState == MouseButtonState.Pressed)
					{
						dependencyObject.SetValue(MiddleClickHyperlink.IsMiddleButtonPressedProperty, true);
					}
					else
					{
						inputElement.ReleaseMouseCapture();
					}
				}
			}
			// The press is marked handled whether or not capture succeeded.
			e.Handled = true;
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.ChangedButton == MouseButton.Middle)
			{
				MiddleClickHyperlink.HandleMiddleButtonUp(this, e);
			}
		}

		private static void HandleMiddleButtonUp(object sender, MouseButtonEventArgs e)
		{
			IInputElement inputElement = (IInputElement)sender;
			DependencyObject dependencyObject = (DependencyObject)sender;
			if (inputElement.IsMouseCaptured)
			{
				inputElement.ReleaseMouseCapture();
			}
			// The flag is set only after a captured middle press, so a release without such a
			// press never clicks.
			if ((bool)dependencyObject.GetValue(MiddleClickHyperlink.IsMiddleButtonPressedProperty))
			{
				dependencyObject.SetValue(MiddleClickHyperlink.IsMiddleButtonPressedProperty, false);
				if (inputElement.IsMouseOver)
				{
					// ChangedButton stays Middle, so Click handlers can tell a middle click from a
					// left click.
					MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice);
					mouseButtonEventArgs.RoutedEvent = Hyperlink.ClickEvent;
					((MiddleClickHyperlink)sender).RaiseEvent(mouseButtonEventArgs);
					return;
				}
			}
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			this.lastLeftButtonUpArgs = e;
			base.OnMouseLeftButtonUp(e);
			this.lastLeftButtonUpArgs = null;
		}

		protected override void OnClick()
		{
			// Outside a left-button release, for example keyboard activation, the args are null
			// and base OnClick runs. When args are present, base OnClick is skipped and only
			// ClickEvent is raised.
			if (this.lastLeftButtonUpArgs != null)
			{
				MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(this.lastLeftButtonUpArgs.MouseDevice, this.lastLeftButtonUpArgs.Timestamp, this.lastLeftButtonUpArgs.ChangedButton, this.lastLeftButtonUpArgs.StylusDevice);
				mouseButtonEventArgs.RoutedEvent = Hyperlink.ClickEvent;
				this.RaiseEvent(mouseButtonEventArgs);
				return;
			}
			base.OnClick();
		}

		/// <summary>
		/// Registered with a default of false. Being private, it is read and written only by the
		/// middle-button handlers.
		/// </summary>
		private static readonly DependencyProperty IsMiddleButtonPressedProperty = DependencyProperty.Register(ResourceStrings.GetString(1711095578), typeof(bool), typeof(MiddleClickHyperlink), new FrameworkPropertyMetadata(false));

		private MouseButtonEventArgs lastLeftButtonUpArgs;
	}
}
