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
	protected override bool __n9e21eb7bacfe240944e6130e()
	{
		return base.breadcrumbsControl.IsExpandPopupOpen;
	}
}
