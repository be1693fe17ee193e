/*
 * Keeps the rows of a table-entity grid together with the DataGrid columns that match their
 * property names. LoadEntities rebuilds rows and columns from scratch. AddEntity, UpdateRow and
 * UpdateEntityById change single rows against the current columns. BuildCells places each key and
 * property value at its column's index, adding columns for names not seen before. The last type
 * seen for each name is stored, so GetPropertyDescriptions can report the columns that have a
 * known type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Tables.Provider;

internal sealed class EntityRowCollection : ObservableCollection<EntityRow>
{
    private Style textBlockStyle;
    private readonly ObservableItems<DataGridColumn> columnList = new ObservableItems<DataGridColumn>();
    /// <summary>
    /// Maps column name to the last property type recorded for it. Only LoadEntities clears it, so
    /// AddEntity and updates keep adding to it.
    /// </summary>
    private readonly Dictionary<string, TableEntityPropertyType> propertyTypes = new Dictionary<string, TableEntityPropertyType>(StringComparer.Ordinal);
    public EntityRowCollection()
    {
    }
    public EntityRowCollection(IEnumerable<EntityRow> items) : base(items)
    {
    }
    public ObservableCollection<DataGridColumn> ColumnCollection
    {
        get
        {
            return columnList;
        }
    }
    /// <summary>
    /// Items is changed directly, which raises no events, so a single Reset is sent once rows and
    /// columns are both in place.
    /// </summary>
    public void LoadEntities(ITableEntity[] entities)
    {
        propertyTypes.Clear();
        Items.Clear();

        // Columns are collected in a fresh list so existing column objects can be reused through
        // GetColumnIndex before columnList is replaced.
        var columns = new List<DataGridColumn>();
        foreach (ITableEntity entity in entities)
        {
            AddRow(entity, columns);
        }

        columnList.OverwriteWith(columns);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
    public EntityRow AddEntity(ITableEntity entity)
    {
        int count = Items.Count;
        // The overflow flag marks the last row. When it was set, it moves to the newly added row,
        // which is Items[count], even if the new entity had no warning.
        bool hadOverflow = count > 0 && Items[count - 1].DisplayOverflowMessage;
        var item = AddRow(entity, columnList);
        if (hadOverflow)
        {
            Items[count - 1].DisplayOverflowMessage = false;
            Items[count].DisplayOverflowMessage = true;
        }

        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, Items.Count - 1));

        return item;
    }
    private EntityRow AddRow(ITableEntity entity, IList<DataGridColumn> columns)
    {
        EntityRow item = new EntityRow(BuildCells(entity, columns))
        {
            ID = entity.ID,
            TimestampUtc = entity.Timestamp,
            DisplayOverflowMessage = (entity.Flags & TableEntityFlags.Warning) != TableEntityFlags.None
        };

        Items.Add(item);
        return item;
    }
    /// <summary>
    /// Key names come first, then properties. Each name is mapped to a column index, and the cell
    /// array is sized to the largest index plus one. Example: with columns [A,B,C], key A and
    /// property C give indexes [0,2], a 3-cell array, and cell 1 left empty.
    /// </summary>
    private EntityPropertyValue[] BuildCells(ITableEntity entity, IList<DataGridColumn> columns)
    {
        int ebase, index;
        int emaxIndex = -1;
        var eindexes = new List<int>();
        EntityPropertyValue[] etarget = null;

        // A repeated name maps to the same index, so a later assignment overwrites the earlier
        // value in that cell.
        System.Action<string, TableEntityPropertyType> emap = (name, pType) =>
        {
            int eindex = GetColumnIndex(name, columns);
            eindexes.Add(eindex);
            if (eindex > emaxIndex)
            {
                emaxIndex = eindex;
            }

            propertyTypes[name] = pType;
        };


        for (int i = 0; i < entity.ID.KeyNames.Length; i++)
        {
            var key = entity.ID.KeyNames[i];

            emap(key, entity.ID.GetKey(key).Type);
        }

        if (entity.HasProperties)
        {
            for (int i = 0; i < entity.Properties.Count; i++)
            {
                var property = entity.Properties[i];

                emap(property.Name, property.Type);
            }
        }

        // Create target array.
        etarget = new EntityPropertyValue[emaxIndex + 1];

        for (ebase = 0; ebase < etarget.Length; ebase++)
        {
            etarget[ebase] = new EntityPropertyValue();
        }

        System.Action<ITableEntityProperty, int> eAssign = (property, pindex) =>
        {
            var column = eindexes[pindex];
            var item = etarget[column];

            item.Type = property.Type;
            item.Value = property.Value;
        };

        // After this loop, index equals the key count, so property i uses slot index + i in
        // eindexes, matching the order in which emap recorded them.
        for (index = 0; index < entity.ID.KeyNames.Length; index++)
        {
            eAssign(entity.ID.GetKey(entity.ID.KeyNames[index]), index);
        }

        if (entity.HasProperties)
        {
            for (int i = 0; i < entity.Properties.Count; i++)
            {
                eAssign(entity.Properties[i], index + i);
            }
        }

        return etarget;
    }
    /// <summary>
    /// Returns the column's position, appending a column when the name is absent. The new index is
    /// the count before the append.
    /// </summary>
    private int GetColumnIndex(string name, IList<DataGridColumn> columns)
    {
        DataGridColumn column = columns.Where(x => ((string)x.Header) == name).FirstOrDefault();
        if (column != null)
        {
            return columns.IndexOf(column);
        }

        int index = columns.Count;
        // While LoadEntities builds a new list, a column with the same header already in
        // columnList is reused instead of creating a new one.
        if ((object)columns != columnList)
        {
            // Search in stock columns.
            column = columnList.Where(x => ((string)x.Header) == name).FirstOrDefault();
        }

        if (column == null)
        {
            column = new StyledTextColumn()
            {
                Header = name,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = 100,
                ElementStyle = TextBlockStyle
            };
        }

        columns.Add(column);
        return index;
    }
    public Style TextBlockStyle
    {
        get
        {
            return textBlockStyle;
        }

        set
        {
            textBlockStyle = value;
        }
    }
    /// <summary>
    /// Follows column order and skips any column with no recorded type.
    /// </summary>
    public IEnumerable<TablePropertyDescription> GetPropertyDescriptions()
    {
        var columns = new List<TablePropertyDescription>();
        foreach (var column in columnList)
        {
            var columnName = column.Header.ToString();
            TableEntityPropertyType type;
            if (propertyTypes.TryGetValue(columnName, out type))
            {
                columns.Add(new TablePropertyDescription(columnName, type));

            }
        }
        return columns;
    }
    public void UpdateRow(ITableEntity entity)
    {
        foreach (EntityRow item in Items)
        {
            if (item.ID.Equals(entity.ID))
            {
                UpdateRowProperties(entity, item);
                return;
            }
        }
    }
    /// <summary>
    /// Matches rows by the given ID rather than the entity's own, so a row can be found even when
    /// the entity now has a different ID.
    /// </summary>
    public void UpdateEntityById(ITableEntity entity, ITableEntityID ID)
    {
        foreach (EntityRow item in Items)
        {
            if (item.ID.Equals(ID))
            {
                UpdateRowProperties(entity, item);
                return;
            }
        }
    }
    /// <summary>
    /// Existing cell objects are updated in place rather than replaced, so anything bound to them
    /// receives change notifications. Example: 5 old cells and 3 new ones update cells 0–2 and
    /// clear cells 3–4. With 2 old and 4 new, cells 2–3 are appended first, then cells 0–1 are
    /// updated.
    /// </summary>
    private void UpdateRowProperties(ITableEntity entity, EntityRow item)
    {
        item.ID = entity.ID;
        item.TimestampUtc = entity.Timestamp;
        int ebase, index;
        EntityPropertyValue[] eItems = BuildCells(entity, columnList);

        int eItemsCount = item.Properties.Count;
        for (index = eItemsCount; index < eItems.Length; index++)
        {
            item.Properties.Add(eItems[index]);
        }

        // sn uses the count taken before appending, so the appended cells are not copied onto
        // themselves.
        int sn = Math.Min(eItemsCount, eItems.Length);
        for (ebase = 0; ebase < sn; ebase++)
        {
            var old = item.Properties[ebase];
            var added = eItems[ebase];

            if (old != null)
            {
                old.Type = added.Type;
                old.Value = added.Value;
            }
        }

        for (index = sn; index < eItemsCount; index++)
        {
            var property = item.Properties[index];

            property.Type = null;
            property.Value = null;
        }
    }
}
