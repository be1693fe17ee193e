using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

/// <summary>
/// A button used inside the BreadcrumbsControl.
/// </summary>
internal class BreadcrumbButton : Button
{
    /// <summary>
    /// Initializes a new instance of the BreadcrumbButton class.
    /// </summary>
    public BreadcrumbButton()
    {
    }

    /// <summary>
    /// Unless the containing BreadcrumbsControl has keyboard focus, makes the button
    /// non-focusable while the base implementation of OnMouseLeftButtonDown runs,
    /// then restores Focusable.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        if (!Focusable)
        {
            base.OnMouseLeftButtonDown(e);
        }
        else
        {
            bool containingBreadcrumbsControlHasFocus = false;
            BreadcrumbsControl containingBreadcrumbsControl = VisualTreeUtilities.GetVisualParent<BreadcrumbsControl>(this, false);
            if (containingBreadcrumbsControl != null && containingBreadcrumbsControl.IsKeyboardFocusWithin)
            {
                containingBreadcrumbsControlHasFocus = true;
            }

            if (!containingBreadcrumbsControlHasFocus)
            {
                SetValue(Button.FocusableProperty, false);
            }

            base.OnMouseLeftButtonDown(e);

            if (!containingBreadcrumbsControlHasFocus)
            {
                ClearValue(Button.FocusableProperty);
            }
        }
    }
}
