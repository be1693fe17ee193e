// Missing from the first commit: written from its callers (PropertyEditorTemplateSelector, the Properties tool window).
// One row of the Properties tool window: the provider's PropertyItem, its display text kept current, its drop-down choices.
using System;
using System.ComponentModel;
using System.Linq;
using JalvaDor.Contracts.PropertyEditor;

namespace Dialogs
{
    internal sealed class PropertyItem2 : INotifyPropertyChanged
    {
        public PropertyItem2(PropertyItem property)
        {
            Property = property;
            property.PropertyChanged += OnPropertyPropertyChanged;
        }

        public PropertyItem Property { get; }

        public string Name
        {
            get { return Property.Name ?? Property.ID; }
        }

        public string Category
        {
            get { return Property.Category ?? string.Empty; }
        }

        public string Description
        {
            get { return Property.Description; }
        }

        /// <summary>The value as the property's converter shows it; set: parsed back by the converter.</summary>
        public string DisplayText
        {
            get { return Convert.ToString(Property.DisplayValue); }
            set
            {
                try
                {
                    Property.DisplayValue = value;
                }
                catch (Exception e) when (e is FormatException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
                {
                }
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        /// <summary>The drop-down editor's choices, shown through the converter.</summary>
        public string[] DropDownTexts
        {
            get
            {
                object[] items = Property.ValueEditor?.DropDownItems ?? new object[0];
                return items.Select(ToText).ToArray();
            }
        }

        public string SelectedDropDownText
        {
            get { return DisplayText; }
            set
            {
                object item = (Property.ValueEditor?.DropDownItems ?? new object[0]).FirstOrDefault(i => ToText(i) == value);
                if (item != null)
                {
                    Property.Value = item;
                }
                OnPropertyChanged(nameof(SelectedDropDownText));
            }
        }

        private string ToText(object item)
        {
            return Property.ValueConverter != null ? Convert.ToString(Property.ValueConverter.ConvertTo(item, typeof(string))) : Convert.ToString(item);
        }

        private void OnPropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(DisplayText));
            OnPropertyChanged(nameof(SelectedDropDownText));
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
