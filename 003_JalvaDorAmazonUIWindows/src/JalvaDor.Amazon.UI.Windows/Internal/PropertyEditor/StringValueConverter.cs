/*
 * Converts a property value to display text in one direction only. A string is trimmed and three
 * fixed substrings are removed from it, and a null string yields a fixed placeholder text. Any
 * target type other than string throws, and converting back is not supported.
 */
using System;
using JalvaDor.Contracts.PropertyEditor;


/// <summary>
/// Converts property values to trimmed, cleaned-up strings.
/// </summary>
internal sealed class StringValueConverter : IPropertyValueConverter
{
    #region IPropertyValueConverter Members

    public object ConvertTo(object value, Type destinationType)
    {
        if (destinationType != typeof(string))
            throw new Exception();

        var text = (string)value;
        if (text == null)
            return "NullValue";

        return text.Trim()
            .Replace("Separator1", string.Empty)
            .Replace("Separator2", string.Empty)
            .Replace("Separator3", string.Empty);
    }

    public bool CanConvertFrom
    {
        get { return false; }
    }

    public object ConvertFrom(object value)
    {
        throw new NotSupportedException();
    }

    #endregion
}
