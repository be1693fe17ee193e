/*
 * Holds one table cell's value and its table property type, and raises PropertyChanged with a
 * resource-string property name when either one actually changes.
 */
using System;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Tables.Provider;

internal sealed class EntityPropertyValue : System.ComponentModel.INotifyPropertyChanged
{
    private object propertyValue;
    private TableEntityPropertyType? propertyType;
    public EntityPropertyValue()
    {
    }
    public object Value
    {
        get
        {
            return propertyValue;
        }

        set
        {
            // Object equality here compares references, so assigning a newly boxed value equal to
            // the old one still counts as a change and raises the event.
            if (propertyValue == value)
            {
                return;
            }

            propertyValue = value;
            OnPropertyChanged(ResourceStrings.GetString(1711096203));
        }
    }
    public TableEntityPropertyType? Type
    {
        get
        {
            return propertyType;
        }

        set
        {
            // Nullable comparison: a change from null to a type, or between types, notifies, while
            // the same type again does not.
            if (propertyType == value)
            {
                return;
            }

            propertyType = value;
            OnPropertyChanged(ResourceStrings.GetString(1711096318));
        }
    }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
