/*
 * Lazily yields the panel's children that are not collapsed and whose maximum and current
 * informativeness, read per child, are both nonzero.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
	public partial class SmartStackPanel : StackPanel
	{
		private IEnumerable<UIElement> GetInformativeChildren()
		{
			foreach (UIElement child in Children)
			{
				// Only Collapsed children are excluded; Hidden children still pass this check.
				if (child.Visibility == Visibility.Collapsed)
				{
					continue;
				}
				int maximumInformativeness = SmartStackPanel.GetMaximumInformativeness(child);
				if (maximumInformativeness == 0)
				{
					continue;
				}
				int currentInformativeness = SmartStackPanel.GetCurrentInformativeness(child);
				if (currentInformativeness == 0)
				{
					continue;
				}
				yield return child;
			}
		}
	}
}
