/*
 * Keeps a breadcrumb button's visual states in step with the expand popup. Each open or closed
 * change reruns UpdateStates, and the drop-down-arrow hover flag the base class reads is simply
 * whether that popup is open.
 */
using System;
using System.Runtime.CompilerServices;
using JalvaDor.UI.Windows.Presentation.Controls;

internal sealed class ExpandPopupController : BreadcrumbButtonStateBase
{
	public ExpandPopupController(BreadcrumbsControl breadcrumbsControl)
		: base(breadcrumbsControl)
	{
		base.breadcrumbsControl.IsExpandPopupOpenChanged += OnExpandPopupOpenChanged;
	}

	private void OnExpandPopupOpenChanged(object sender, EventArgs e)
	{
		UpdateStates();
	}

	[SpecialName]
	protected override bool GetSplitButtonIsMouseOverDropDownArrow()
	{
		return base.breadcrumbsControl.IsExpandPopupOpen;
	}
}
