/*
 * Lays out children in one horizontal row. When their natural widths overflow the available width,
 * it first squeezes leading children to zero width and then shrinks the remaining ones toward a
 * floor. Measure runs MeasureChildren, publishes how many children were squeezed in
 * CollapsedItemsCount, and records the row height and child count in fields that ArrangeOverride
 * and GetArrangeWidths read, so arrange depends on the preceding measure pass. Children are then
 * placed left to right at their last desired widths.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.UI.Windows.Presentation.Controls;

namespace BreadcrumbElements
{
	internal sealed class OverflowCollapsePanel : Panel
	{
		private int visibleChildCount;

		private double rowHeight;

		/// <summary>
		/// Defaults to 2 and is coerced to at least 1, so 0 or -3 becomes 1; that many trailing
		/// children are never squeezed.
		/// </summary>
		public static DependencyProperty MinimumVisibleItemsCountProperty = DependencyProperty.Register(StringLookup.GetString(1975058296), typeof(int), typeof(OverflowCollapsePanel), new PropertyMetadata(2, OnMinimumVisibleItemsCountChanged, CoerceMinimumVisibleItemsCount));

		/// <summary>
		/// Read-only to callers; only the private setter, called during measure, writes it.
		/// </summary>
		private static DependencyPropertyKey collapsedItemsCountPropertyKey = DependencyProperty.RegisterReadOnly(StringLookup.GetString(1975058265), typeof(int), typeof(OverflowCollapsePanel), new PropertyMetadata(0));

		private static void OnMinimumVisibleItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		private static object CoerceMinimumVisibleItemsCount(DependencyObject d, object value)
		{
			if ((int)value < 1)
			{
				return 1;
			}
			return value;
		}

		public int MinimumVisibleItemsCount
		{
			get
			{
				return (int)GetValue(MinimumVisibleItemsCountProperty);
			}
			set
			{
				SetValue(MinimumVisibleItemsCountProperty, value);
			}
		}

		public static DependencyProperty GetCollapsedItemsCountProperty()
		{
			return collapsedItemsCountPropertyKey.DependencyProperty;
		}

		public int CollapsedItemsCount
		{
			get
			{
				return (int)GetValue(GetCollapsedItemsCountProperty());
			}
			private set
			{
				SetValue(collapsedItemsCountPropertyKey, value);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			visibleChildCount = 0;
			rowHeight = 0.0;
			Size[] items = MeasureChildren(availableSize, out var collapsedCount);
			CollapsedItemsCount = collapsedCount;
			Size result = default(Size);
			foreach (Size size in items)
			{
				if (result.Height < size.Height)
				{
					result.Height = size.Height;
				}
				result.Width += size.Width;
			}
			rowHeight = result.Height;
			visibleChildCount = items.Length;
			// Width is capped at the available width, although the children can still sum wider
			// when shrinking cannot absorb the overflow.
			if (result.Width > availableSize.Width)
			{
				result.Width = availableSize.Width;
			}
			return result;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			double[] array = GetArrangeWidths();
			Vector vector = default(Vector);
			int index = 0;
			for (int i = 0; i < base.InternalChildren.Count; i++)
			{
				if (base.InternalChildren[i] is FrameworkElement { Visibility: not Visibility.Collapsed } frameworkElement)
				{
					Size size = new Size(array[index++], rowHeight);
					Rect finalRect = new Rect(vector.X, vector.Y, size.Width, size.Height);
					vector.X += size.Width;
					frameworkElement.Arrange(finalRect);
				}
			}
			return base.ArrangeOverride(finalSize);
		}

		private double[] GetArrangeWidths()
		{
			int num = 0;
			// Sized from the count recorded by the last measure. The widths come from each child's
			// DesiredSize, which reflects the squeezed or shrunk measure when one happened.
			double[] array = new double[visibleChildCount];
			foreach (UIElement internalChild in base.InternalChildren)
			{
				if (internalChild.Visibility != Visibility.Collapsed)
				{
					Size desiredSize = internalChild.DesiredSize;
					array[num] = desiredSize.Width;
					num++;
				}
			}
			return array;
		}

		private Size[] MeasureChildren(Size availableSize, out int collapsedCount)
		{
			collapsedCount = 0;
			double num = 0.0;
			double width = availableSize.Width;
			List<Tuple<FrameworkElement, Size>> list = new List<Tuple<FrameworkElement, Size>>();
			for (int i = 0; i < base.InternalChildren.Count; i++)
			{
				if (base.InternalChildren[i] is FrameworkElement { Visibility: not Visibility.Collapsed } frameworkElement)
				{
					// The first pass measures with unlimited width to learn each child's natural
					// width.
					frameworkElement.Measure(new Size(double.PositiveInfinity, availableSize.Height));
					Size desiredSize = frameworkElement.DesiredSize;
					num += desiredSize.Width;
					list.Add(new Tuple<FrameworkElement, Size>(frameworkElement, desiredSize));
				}
			}
			Size[] array = new Size[list.Count];
			if (list.Count == 0)
			{
				return array;
			}
			for (int j = 0; j < list.Count; j++)
			{
				array[j] = list[j].Item2;
			}
			if (num <= width)
			{
				return array;
			}
			// Example: 5 children with the default minimum of 2 give 3 candidates for squeezing,
			// taken from the front.
			int num2 = list.Count - MinimumVisibleItemsCount;
			if (num2 < 0)
			{
				num2 = 0;
			}
			for (int k = 0; k < num2; k++)
			{
				collapsedCount++;
				Tuple<FrameworkElement, Size> tuple = list[k];
				// Re-measuring at zero width squeezes the child, and its full natural width comes
				// off the running total. With 300 available and widths 100, 120 and 150, squeezing
				// the first leaves 270, which fits, so CollapsedItemsCount is 1.
				tuple.Item1.Measure(new Size(0.0, availableSize.Height));
				array[k].Width = tuple.Item1.DesiredSize.Width;
				num -= tuple.Item2.Width;
				if (num <= width)
				{
					return array;
				}
			}
			for (int l = num2; l < list.Count; l++)
			{
				Tuple<FrameworkElement, Size> tuple2 = list[l];
				Thickness thickness = (Thickness)tuple2.Item1.GetValue(FrameworkElement.MarginProperty);
				double num3 = GetShrinkMinWidth(tuple2.Item1, tuple2.Item2.Width);
				// The reducible width is the natural width minus the shrink floor and both
				// horizontal margins; a child with nothing to give is skipped.
				double num4 = tuple2.Item2.Width - num3 - thickness.Left - thickness.Right;
				if (!(num4 <= 0.0))
				{
					num -= num4;
					if (num <= width)
					{
						// The child that brings the total within bounds gets its floor plus the
						// leftover. Example: 200 available, the 100 squeezed, then 120 with floor
						// 40 and no margins, then 150. The total of 270 drops by 80 to 190, so
						// that child is measured at 40 + 10 = 50 and the loop stops.
						tuple2.Item1.Measure(new Size(num3 + (width - num), availableSize.Height));
						array[l].Width = tuple2.Item1.DesiredSize.Width;
						break;
					}
					tuple2.Item1.Measure(new Size(num3, availableSize.Height));
					array[l].Width = tuple2.Item1.DesiredSize.Width;
				}
			}
			return array;
		}

		private double GetShrinkMinWidth(FrameworkElement element, double desiredWidth)
		{
			double minWidth = element.MinWidth;
			if (!(element is BreadcrumbItem breadcrumbItem))
			{
				return minWidth;
			}
			// For a BreadcrumbItem the floor is ShrinkMinWidth, capped at the natural width and
			// never below MinWidth: MinWidth 0, ShrinkMinWidth 40 and desired 30 give 30.
			double val = Math.Min(desiredWidth, breadcrumbItem.ShrinkMinWidth);
			return Math.Max(minWidth, val);
		}
	}
}
