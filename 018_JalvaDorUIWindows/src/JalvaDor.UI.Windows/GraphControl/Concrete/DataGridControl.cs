using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DataGridCell = System.Windows.Controls.DataGridCell;

using JalvaDor.UI.Windows.Presentation.Controls;

internal sealed partial class StyledTextColumn : DataGridColumn
{
	public StyledTextColumn()
	{
		IsReadOnly = true;
	}

	public static readonly DependencyProperty ElementStyleProperty = DependencyProperty.Register("ElementStyle", typeof(Style), typeof(StyledTextColumn));

	public Style ElementStyle
	{
		get => (Style)GetValue(ElementStyleProperty);
		set => SetValue(ElementStyleProperty, value);
	}

	protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
	{
		CellTextBlock element = new CellTextBlock();
		element.ItemIndex = DataGridOwner.Columns.IndexOf(cell.Column);
		InheritAppParameters(cell, element);
		element.Style = ElementStyle;

		return element;
	}

	private void InheritAppParameters(DataGridCell cell, CellTextBlock element)
	{
		element.UseLayoutRounding = cell.UseLayoutRounding;
		TextOptions.SetTextFormattingMode(element, TextOptions.GetTextFormattingMode(cell));
	}

	protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
	{
		throw new NotSupportedException();
	}

	private sealed partial class CellTextBlock : SimpleTextBlock
	{
		private int _itemIndex;
		private EntityRow _row;
		private EntityPropertyValue _value;

		public CellTextBlock() { }

		public int ItemIndex
		{
			get => _itemIndex;
			set => _itemIndex = value;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.Property == FrameworkElement.DataContextProperty)
			{
				SetRow(DataContext as EntityRow);
				UpdateText();
			}

			base.OnPropertyChanged(e);
		}
	}
}
