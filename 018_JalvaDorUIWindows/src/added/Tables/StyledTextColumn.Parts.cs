// Missing from the first commit: the members StyledTextColumn's cell (DataGridControl.cs) calls and does not hold:
// the cell shows the value at its column's index in its EntityRow, and follows changes of the row and the value.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

internal sealed partial class StyledTextColumn
{
    private sealed partial class CellTextBlock
    {
        private void SetRow(EntityRow row)
        {
            if (_row == row)
            {
                return;
            }

            if (_row != null)
            {
                _row.Properties.CollectionChanged -= OnRowPropertiesChanged;
            }

            _row = row;

            if (_row != null)
            {
                _row.Properties.CollectionChanged += OnRowPropertiesChanged;
            }
        }

        private void OnRowPropertiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateText();
        }

        private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            EntityPropertyValue value = _row != null && _itemIndex >= 0 && _itemIndex < _row.Properties.Count ? _row.Properties[_itemIndex] : null;

            if (_value != value)
            {
                if (_value != null)
                {
                    _value.PropertyChanged -= OnValuePropertyChanged;
                }

                _value = value;

                if (_value != null)
                {
                    _value.PropertyChanged += OnValuePropertyChanged;
                }
            }

            Text = _value == null || _value.Value == null ? string.Empty : Convert.ToString(_value.Value, CultureInfo.CurrentCulture);
        }
    }
}
