/*
 * Two-way value conversion, with ConvertTo taking the desired target type.
 */
using System;

namespace JalvaDor.Contracts.PropertyEditor
{
    public interface IPropertyValueConverter
    {
        object ConvertFrom(object value);
        object ConvertTo(object value, Type resultDesiredType);
    }
}
