/*
 * Displays every value as one fixed resource string, throws for any target type other than string,
 * and supports no conversion back.
 */
using System;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.PropertyEditor;

internal sealed class StringPropertyValueConverter : IPropertyValueConverter
{
    public StringPropertyValueConverter()
    {
    }
    public object ConvertTo(object value, Type type)
    {
        // The value argument is ignored, and only a string target is accepted.
        if (type != typeof(string))
            throw new Exception();

        return ResourceStrings.GetString(1711090165);
    }
    public bool CanConvertFrom
    {
        get
        {
            return false;
        }
    }
    public object ConvertFrom(object value)
    {
        throw new NotSupportedException();
    }
}
