/*
 * Adds two read-only dependency properties to breadcrumb buttons, IsHighlighted and
 * IsPressedState. Both are computed from IsPressed, mouse-over, keyboard focus and a
 * drop-down-arrow test that subclasses supply. OnPropertyChanged recomputes both whenever one of
 * those three inputs changes, and UpdateStates lets subclasses trigger the same recomputation.
 * When the pointer enters the button, it also takes keyboard focus if the enclosing
 * BreadcrumbsControl already has focus within it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

internal abstract class BreadcrumbButtonStateBase :
  BreadcrumbButton
{
    #region Protected Members
    /// <summary>
    /// Owner given to the constructor. It is readonly, so it stays fixed for the button's lifetime.
    /// </summary>
    protected readonly BreadcrumbsControl breadcrumbsControl;
    #endregion Protected Members

    /// <summary>
    /// Subclasses report whether the pointer is over the drop-down arrow. CalculateIsPressedState
    /// ORs this with IsPressed, so pressed visuals can show while the arrow is hovered and the
    /// button is not pressed.
    /// </summary>
    protected abstract bool GetSplitButtonIsMouseOverDropDownArrow();

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the BreadcrumbButtonStateBase class.
    /// </summary>
    public BreadcrumbButtonStateBase(BreadcrumbsControl owner)
    {
        breadcrumbsControl = owner;
    }
    #endregion Constructors

    #region Dependency Properties
    /// <summary>
    /// Registered read-only, so only code holding this key can set the value. Other code reads it
    /// through the DependencyProperty returned by GetIsHighlightedProperty. Defaults to false.
    /// </summary>
    private static readonly DependencyPropertyKey IsHighlightedPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsHighlighted",
        typeof(bool),
        typeof(BreadcrumbButtonStateBase),
        new PropertyMetadata(false));

    private static readonly DependencyPropertyKey IsPressedStatePropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsPressedState",
        typeof(bool),
        typeof(BreadcrumbButtonStateBase),
        new PropertyMetadata(false));

    /// <summary>
    /// The two calculations do not depend on each other, because each reads IsPressed directly.
    /// Their order therefore does not change the result.
    /// </summary>
    protected void UpdateStates()
    {
        CalculateIsHighlighted();
        CalculateIsPressedState();
    }

    public DependencyProperty GetIsHighlightedProperty()
    {
        Debug.Assert(IsHighlightedPropertyKey != null, "IsHighlightedPropertyKey is null.");
        return IsHighlightedPropertyKey.DependencyProperty;
    }

    /// <summary>
    /// Gets whether the button has focus or mouse over.
    /// </summary>
    public bool IsHighlighted
    {
        get
        {
            return (bool)GetValue(this.GetIsHighlightedProperty());
        }
        private set
        {
            SetValue(IsHighlightedPropertyKey, value);
        }
    }

    private void CalculateIsHighlighted()
    {
        // Pressing suppresses the highlight. For example, pressed with the mouse over gives false,
        // while not pressed and keyboard-focused gives true.
        IsHighlighted = !IsPressed && (IsMouseOver || IsKeyboardFocused);
    }

    public DependencyProperty GetIsPressedStateProperty()
    {
        Debug.Assert(IsPressedStatePropertyKey != null, "IsPressedStatePropertyKey is null.");
        return IsPressedStatePropertyKey.DependencyProperty;
    }

    /// <summary>
    /// Gets whether the button is pressed or the pressed visuals should be live.
    /// Think of it as an "enhanced IsPressed"
    /// </summary>
    public bool IsPressedState
    {
        get
        {
            return (bool)GetValue(this.GetIsPressedStateProperty());
        }
        private set
        {
            SetValue(IsPressedStatePropertyKey, value);
        }
    }

    private void CalculateIsPressedState()
    {
        // For example, not pressed with the subclass reporting mouse-over on the arrow gives true.
        IsPressedState = IsPressed || GetSplitButtonIsMouseOverDropDownArrow();
    }
    #endregion Dependency Properties

    #region Overrides
    /// <summary>
    /// Watches only IsPressed, IsMouseOver and IsKeyboardFocused. Changes to any other property
    /// skip the recalculation but still reach the base implementation at the end.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        if (e.Property == IsPressedProperty ||
          e.Property == UIElement.IsMouseOverProperty ||
          e.Property == UIElement.IsKeyboardFocusedProperty)
        {
            CalculateIsPressedState();
            CalculateIsHighlighted();
        }

        // Take the keyboard focus when the breadcrumbs control holds it
        if (e.Property == UIElement.IsMouseOverProperty && (bool)(e.NewValue))
        {
            // The search walks visual parents. When no BreadcrumbsControl is found, the result is
            // null and focus is left alone.
            BreadcrumbsControl parentBreadcrumbsControl = VisualTreeUtilities.GetVisualParent<BreadcrumbsControl>(this, false);
            if (parentBreadcrumbsControl != null && parentBreadcrumbsControl.IsKeyboardFocusWithin)
            {
                // Moves keyboard focus within the breadcrumbs to the hovered button. Mouse-over
                // changes alone never pull focus from outside the control.
                Focus();
            }
        }
        base.OnPropertyChanged(e);
    }
    #endregion Overrides
}
