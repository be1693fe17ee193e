using System;

namespace JalvaDor.Contracts.PropertiesEditor
{
    public interface IPropertyValueConverter
    {
        object ConvertFrom(object value);
        object ConvertTo(object value, Type resultDesiredType);
    }
}
