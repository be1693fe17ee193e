/*
 * Holds a table property's name, value and type in mutable fields, exposed read-only through
 * interface properties and changed through separate setters. The second constructor converts a
 * storage SDK entity property by mapping its EdmType to the matching TableEntityPropertyType and
 * storing the SDK's typed value as an object. Binary properties are replaced with a fixed
 * looked-up string typed as String, and an EdmType outside the handled set throws. The
 * parameterless constructor leaves name and value null and the type at its default.
 */
using System;
using System.Collections.Generic;
using JalvaDor.Contracts.Tables.Provider;
using Microsoft.WindowsAzure.Storage.Table;

internal sealed class TableEntityProperty : ITableEntityProperty
{
    #region Private Members

    private string? m_Name;

    private object? m_Value;

    /// <summary>
    /// Stays at default(TableEntityPropertyType) until SetType is called.
    /// </summary>
    private TableEntityPropertyType m_Type;

    #endregion

    #region Public Methods

    /// <summary>
    /// Callers using this constructor fill the property through SetName, SetType and SetValue.
    /// </summary>
    public TableEntityProperty()
    {            
    }

    public TableEntityProperty(KeyValuePair<string, EntityProperty> property)
    {
        SetName(property.Key);

        switch (property.Value.PropertyType)
        {
            // The binary bytes are not kept. Consumers see a String property holding the looked-up
            // text, so it cannot be told apart from a real string property by Type.
            case EdmType.Binary:
                SetType(TableEntityPropertyType.String);
                SetValue(StringLookup.GetString(988783078));
                break;
            case EdmType.Boolean:
                SetType(TableEntityPropertyType.Boolean);
                // Each branch stores the SDK accessor result, boxed into the object field. For a
                // nullable accessor with no value, the stored value is null.
                SetValue(property.Value.BooleanValue);
                break;
            case EdmType.DateTime:
                SetType(TableEntityPropertyType.DateTime);
                SetValue(property.Value.DateTimeOffsetValue);
                break;
            case EdmType.Double:
                SetType(TableEntityPropertyType.Double);
                SetValue(property.Value.DoubleValue);
                break;
            case EdmType.Guid:
                SetType(TableEntityPropertyType.Guid);
                SetValue(property.Value.GuidValue);
                break;
            case EdmType.Int32:
                SetType(TableEntityPropertyType.Int32);
                SetValue(property.Value.Int32Value);
                break;
            case EdmType.Int64:
                SetType(TableEntityPropertyType.Int64);
                SetValue(property.Value.Int64Value);
                break;
            case EdmType.String:
                SetType(TableEntityPropertyType.String);
                SetValue(property.Value.StringValue);
                break;
            // Any EdmType without a case ends here; the looked-up string is passed as the
            // exception's parameter name.
            default:
                throw new ArgumentOutOfRangeException(StringLookup.GetString(988782623));
        }
    }

    #endregion

    #region ITableEntityProperty

    /// <inheritdoc />
    public string? Name => m_Name;

    /// <summary>
    /// Sets the name of table entity property.
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetName(string? name)
    {
        m_Name = name;
    }

    /// <inheritdoc />
    public object? Value => m_Value;

    /// <summary>
    /// Sets the value of table entity property.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetValue(object? value)
    {
        // No check ties the value to Type, so callers must keep the two consistent themselves.
        m_Value = value;
    }

    /// <inheritdoc />
    public TableEntityPropertyType Type => m_Type;

    /// <summary>
    /// Sets the type of table entity property.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetType(TableEntityPropertyType type)
    {
        m_Type = type;
    }

    #endregion
}
