/*
 * Holds the partition key and row key of a table entity and exposes them by name as string-typed
 * properties. GetKey and SetKey accept only the names "PartitionKey" and "RowKey", matched
 * case-sensitively, and reject any other name. Equality, hashing and ordering all combine the
 * partition key first and the row key second.
 */
using System;

using JalvaDor.Contracts.Tables.Provider;

sealed class TableEntityKey : ITableEntityID
{
    string m_RowKey;

    string m_PartitionKey;

    public TableEntityKey()
    {
    }

    /// <summary>
    /// The order here is partition key, then row key, matching the order used by the comparison.
    /// </summary>
    internal static string[] DefaultKeyNames =
    {
        "PartitionKey",
        "RowKey"
    };

    string[] ITableEntityID.KeyNames => DefaultKeyNames;

    internal string GetRowKey() => m_RowKey;

    internal void SetRowKey(string value) => m_RowKey = value;

    internal string GetPartitionKey() => m_PartitionKey;

    internal void SetPartitionKey(string value) => m_PartitionKey = value;

    public ITableEntityProperty GetKey(string name)
    {
        if ("PartitionKey".Equals(name, StringComparison.Ordinal))
        {
            var property = new TableEntityProperty();
            property.SetName("PartitionKey");
            property.SetValue(GetPartitionKey());
            property.SetType(TableEntityPropertyType.String);
            return property;
        }

        if ("RowKey".Equals(name, StringComparison.Ordinal))
        {
            var property = new TableEntityProperty();
            property.SetName("RowKey");
            property.SetValue(GetRowKey());
            property.SetType(TableEntityPropertyType.String);
            return property;
        }

        throw new ArgumentException("The AzureTableEntityID does not contain an entity with the specified name.", nameof(name));
    }

    public void SetKey(string name, object value)
    {
        // Null is allowed and clears the key. Any non-string value is rejected before the name is
        // checked.
        if (value != null && value.GetType() != typeof(string))
            throw new ArgumentException($"The value must must be of {typeof(string)} type.", nameof(value));

        if ("PartitionKey".Equals(name, StringComparison.Ordinal))
            SetPartitionKey((string)value);
        else if ("RowKey".Equals(name, StringComparison.Ordinal))
            SetRowKey((string)value);
        else
            throw new ArgumentException("The AzureTableEntityID does not contain an entity with the specified name.", nameof(name));
    }

    /// <summary>
    /// Null keys hash as empty strings, so partition "p" with a null row key hashes the string
    /// "p/".
    /// </summary>
    public override int GetHashCode() => string.Format("{0}/{1}", GetPartitionKey() ?? string.Empty, GetRowKey() ?? string.Empty).GetHashCode();

    public override bool Equals(object obj) => Equals(obj as ITableEntityID);

    public bool Equals(ITableEntityID other)
    {
        // Only another TableEntityKey can be equal, and ordinal comparison makes the keys
        // case-sensitive.
        if (!(other is TableEntityKey id))
            return false;

        return string.Equals(GetPartitionKey(), id.GetPartitionKey(), StringComparison.Ordinal) &&
               string.Equals(GetRowKey(), id.GetRowKey(), StringComparison.Ordinal);
    }

    public int CompareTo(ITableEntityID other)
    {
        // Any other ITableEntityID, including null, sorts before this key. Unlike Equals,
        // string.Compare here is culture-sensitive.
        if (!(other is TableEntityKey id))
            return 1;

        int c;
        c = string.Compare(GetPartitionKey(), id.GetPartitionKey());
        if (c != 0)
            return c;
        c = string.Compare(GetRowKey(), id.GetRowKey());
        if (c != 0)
            return c;

        return 0;
    }
}
