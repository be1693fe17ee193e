/// <summary>
/// The delegates of SelectorInternals, bound on first use to the selector's internal selected items collection.
/// </summary>
internal sealed partial class SelectorInternals
{
	private object GetStorage()
	{
		EnsureSupported();
		return selectorPropertyGetter.Invoke(selector, null);
	}

	private SelectedItemsGetter xb()
	{
		if (selectedItemsGetter == null)
		{
			EnsureSupported();
			selectedItemsGetter = CreateDelegate<SelectedItemsGetter>(selector, selectorPropertyGetter);
		}
		return selectedItemsGetter;
	}

	private HasSelectionGetter xd()
	{
		if (hasSelectionGetter == null)
		{
			hasSelectionGetter = CreateDelegate<HasSelectionGetter>(GetStorage(), storagePropertyGetter);
		}
		return hasSelectionGetter;
	}

	private ClearSelectionAction xf()
	{
		if (clearSelectionAction == null)
		{
			clearSelectionAction = CreateDelegate<ClearSelectionAction>(GetStorage(), storageFirstMethod);
		}
		return clearSelectionAction;
	}

	private RefreshSelectionAction xh()
	{
		if (refreshSelectionAction == null)
		{
			refreshSelectionAction = CreateDelegate<RefreshSelectionAction>(GetStorage(), storageSecondMethod);
		}
		return refreshSelectionAction;
	}
}
