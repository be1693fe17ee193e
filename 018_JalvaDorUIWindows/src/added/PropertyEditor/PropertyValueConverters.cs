// Missing from the first commit: the value converters and the enum drop-down editor that IPropertyEditorService makes,
// written from their callers (the providers' properties: sizes, timestamps, entry lists, enums; a null value stands for
// "the selected items differ").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.Contracts.PropertyEditor;

namespace Dialogs
{
    internal sealed class FileSizePropertyValueConverter : IPropertyValueConverter
    {
        private readonly IDataFormattingService dataFormattingService;

        private readonly bool allowMultipleValue;

        public FileSizePropertyValueConverter(IDataFormattingService dataFormattingService, bool allowMultipleValue)
        {
            this.dataFormattingService = dataFormattingService;
            this.allowMultipleValue = allowMultipleValue;
        }

        /// <summary>"1.50 MB (1,572,864 bytes)"; below 1 KB only the bytes.</summary>
        public object ConvertTo(object value, Type resultDesiredType)
        {
            if (value == null)
            {
                return allowMultipleValue ? "(multiple values)" : string.Empty;
            }
            long size = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            string bytes = size.ToString("N0", CultureInfo.CurrentCulture) + " bytes";
            return size < 1024 ? bytes : dataFormattingService.FormatDataSize(size) + " (" + bytes + ")";
        }

        public object ConvertFrom(object value)
        {
            throw new NotSupportedException();
        }
    }

    internal sealed class DateTimePropertyValueConverter : IPropertyValueConverter
    {
        public object ConvertTo(object value, Type resultDesiredType)
        {
            if (value is DateTimeOffset)
            {
                value = ((DateTimeOffset)value).UtcDateTime;
            }
            if (!(value is DateTime))
            {
                return value == null ? string.Empty : value.ToString();
            }
            var time = (DateTime)value;
            return (time.Kind == DateTimeKind.Local ? time : time.ToLocalTime()).ToString("G", CultureInfo.CurrentCulture);
        }

        public object ConvertFrom(object value)
        {
            var text = value as string;
            if (text == null)
            {
                return value;
            }
            return DateTime.Parse(text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal).ToUniversalTime();
        }
    }

    /// <summary>Shows a list of entries (or any value) as one line: the entries joined by "; ".</summary>
    internal sealed class MultipleEntriesPropertyValueConverter : IPropertyValueConverter
    {
        public object ConvertTo(object value, Type resultDesiredType)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is string || !(value is IEnumerable))
            {
                return value.ToString();
            }
            return string.Join("; ", ((IEnumerable)value).Cast<object>().Select(e => Convert.ToString(e, CultureInfo.CurrentCulture)));
        }

        public object ConvertFrom(object value)
        {
            return value;
        }
    }

    internal sealed class EnumPropertyValueConverter<T> : IPropertyValueConverter
    {
        private readonly Func<T, string> getText;

        public EnumPropertyValueConverter(Func<T, string> getText)
        {
            this.getText = getText;
        }

        public object ConvertTo(object value, Type resultDesiredType)
        {
            return value is T ? getText((T)value) : string.Empty;
        }

        public object ConvertFrom(object value)
        {
            if (value is T)
            {
                return value;
            }
            var text = value as string;
            Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            foreach (object member in Enum.GetValues(enumType))
            {
                if (string.Equals(getText((T)member), text, StringComparison.CurrentCulture))
                {
                    return member;
                }
            }
            throw new FormatException(text);
        }
    }

    internal sealed class EnumDropDownPropertyEditor<T> : IPropertyValueEditor
    {
        private readonly Func<IEnumerable<T>> getValues;

        public EnumDropDownPropertyEditor(Func<IEnumerable<T>> getValues)
        {
            this.getValues = getValues;
        }

        public PropertyValueEditorMode Mode
        {
            get { return PropertyValueEditorMode.DropDown; }
        }

        public IPropertyValueEditorHost Host { get; set; }

        public void ShowModalUi()
        {
            Host.ShowDropDownUi(DropDownItems);
        }

        public object[] DropDownItems
        {
            get { return getValues().Cast<object>().ToArray(); }
        }
    }
}
