/*
 * Ties a breadcrumb button's states to the recent-path popup. The button is not focusable, each
 * open or closed change reruns UpdateStates, and the drop-down-arrow hover flag reports whether
 * the recent-path popup is open.
 */
using System;
using System.Runtime.CompilerServices;
using JalvaDor.UI.Windows.Presentation.Controls;

internal sealed class RecentPathBreadcrumbsItem : BreadcrumbButtonStateBase
{
	public RecentPathBreadcrumbsItem(BreadcrumbsControl breadcrumbsControl)
		: base(breadcrumbsControl)
	{
		base.Focusable = false;
		base.breadcrumbsControl.IsRecentPathPopupOpenChanged += OnRecentPathPopupOpenChanged;
	}

	private void OnRecentPathPopupOpenChanged(object sender, EventArgs e)
	{
		UpdateStates();
	}

	[SpecialName]
	protected override bool GetSplitButtonIsMouseOverDropDownArrow()
	{
		return base.breadcrumbsControl.IsRecentPathPopupOpen;
	}
}
