// Missing from the first commit: written from its callers.
using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Tables.Provider
{
    public enum TableEntityPropertyType { String, Boolean, Double, Guid, Int32, Int64, DateTime, DateTimeOffset }

    [Flags]
    public enum TableEntityFlags { None = 0, Warning = 1, IsPartitionTail = 2, HasMorePropertyValues = 4 }

    public interface ITableEntityProperty
    {
        string Name { get; }
        TableEntityPropertyType Type { get; }
        object Value { get; }
    }

    public delegate ITableEntityProperty PropertyCreator(string name, TableEntityPropertyType type, object value);

    public interface ITableEntityID : IEquatable<ITableEntityID>, IComparable<ITableEntityID>
    {
        string[] KeyNames { get; }
        ITableEntityProperty GetKey(string name);
        void SetKey(string name, object value);
    }

    public interface ITableEntity
    {
        ITableEntityID ID { get; }
        DateTime Timestamp { get; }
        bool HasProperties { get; }
        PropertyCollection Properties { get; }
        TableEntityFlags Flags { get; }
    }
}
