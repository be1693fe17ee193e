/*
 * A list control hosted in a popup that shows breadcrumb entries as BreadcrumbPopupItem containers
 * and forwards each item click to the BreadcrumbsControl passed to its constructor. Its preview
 * key handling lets Up or Down pull focus into the list from outside, choosing the first or last
 * focusable entry. Escape closes the popup that is its logical parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace BreadcrumbElements
{
	internal sealed class BreadcrumbDropdownList : ItemsControl
	{
		private BreadcrumbsControl breadcrumbsControl;

		public BreadcrumbDropdownList(BreadcrumbsControl breadcrumbsControl)
		{
			SetBreadcrumbsControl(breadcrumbsControl);
			// Item clicks bubble up from the containers, so one handler here forwards every click
			// to the owning control.
			AddHandler(BreadcrumbItem.ClickEvent, new RoutedEventHandler(OnBreadcrumbItemClick));
			DefaultStyleKey = typeof(BreadcrumbDropdownList);
		}

		private Popup GetParentPopup()
		{
			return base.Parent as Popup;
		}

		private BreadcrumbsControl GetBreadcrumbsControl()
		{
			return breadcrumbsControl;
		}

		private void SetBreadcrumbsControl(BreadcrumbsControl value)
		{
			breadcrumbsControl = value;
		}

		private void OnBreadcrumbItemClick(object sender, RoutedEventArgs e)
		{
			BreadcrumbItem breadcrumbItem = (BreadcrumbItem)e.OriginalSource;
			GetBreadcrumbsControl().kk(breadcrumbItem);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Down || e.Key == Key.Up)
			{
				UIElement uIElement = Keyboard.FocusedElement as UIElement;
				// Steps in only when focus is not already inside the list; arrow moves between
				// entries are left to the default handling.
				if (uIElement == null || uIElement == this || !IsAncestorOf(uIElement))
				{
					UIElement uIElement2 = FindEdgeElement(e.Key == Key.Down);
					if (uIElement2 != null)
					{
						uIElement2.Focus();
						// Left unhandled when no focusable entry is found, so the key continues to
						// the base handling.
						e.Handled = true;
					}
				}
			}
			if (e.Key == Key.Escape)
			{
				Popup popup = GetParentPopup();
				if (popup != null)
				{
					popup.IsOpen = false;
					e.Handled = true;
				}
			}
			base.OnPreviewKeyDown(e);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new BreadcrumbPopupItem
			{
				IsInExpandPopup = true
			};
		}

		private UIElement FindEdgeElement(bool first)
		{
			// The panel is looked up by name in the visual tree; if no Panel is found, there is
			// nothing to focus and the caller does nothing.
			if (!(VisualTreeUtilities.GetVisualChild(this, StringLookup.GetString(1975058243)) is Panel panel))
			{
				return null;
			}
			if (first)
			{
				foreach (object child in panel.Children)
				{
					if (child is Control { Visibility: Visibility.Visible } control && control.IsTabStop)
					{
						return control;
					}
				}
			}
			else
			{
				for (int num = panel.Children.Count - 1; num >= 0; num--)
				{
					if (panel.Children[num] is Control { Visibility: Visibility.Visible } control2 && control2.IsTabStop)
					{
						return control2;
					}
				}
			}
			return null;
		}
	}
}
