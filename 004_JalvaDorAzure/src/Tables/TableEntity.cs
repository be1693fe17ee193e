/*
 * Adapts a storage SDK DynamicTableEntity to the contract's ITableEntity. The row and partition
 * keys live in one TableEntityKey object, and the key accessors read and write through it.
 * Properties sit in a collection with an ordinal name comparer and a factory for new properties.
 * Entities built by the internal constructor create that collection only when first read.
 */
using System;
using System.Linq;
using JalvaDor.Contracts.Tables.Provider;
using Microsoft.WindowsAzure.Storage.Table;
using ITableEntity = JalvaDor.Contracts.Tables.Provider.ITableEntity;

sealed class TableEntity :
  ITableEntity
{
  private TableEntityKey id;

  private DateTime timestamp;

  private PropertyCollection properties;

  private TableEntityFlags flags;

  /// <summary>
  /// Starts with empty row and partition keys, the default timestamp and no property collection.
  /// </summary>
  internal TableEntity() {
    var key = new TableEntityKey();
    key.SetRowKey(string.Empty);
    key.SetPartitionKey(string.Empty);
    this.SetID(key);
  }

  public TableEntity(DynamicTableEntity dte) {
    var key = new TableEntityKey();
    key.SetRowKey(dte.RowKey);
    key.SetPartitionKey(dte.PartitionKey);
    this.SetID(key);

    // DateTimeOffset.DateTime keeps the clock time and discards the offset.
    this.SetTimestamp(dte.Timestamp.DateTime);

    // Names compare ordinally, so "Age" and "age" are distinct properties.
    this.properties = new PropertyCollection(
      from p in dte.Properties select (ITableEntityProperty)new TableEntityProperty(p),
      PropertyCreator,
      StringComparer.Ordinal
    );
  }

  private static ITableEntityProperty PropertyCreator(string name, TableEntityPropertyType type, object value) {
    // Null or empty names are rejected, while a whitespace-only name is accepted.
    if (string.IsNullOrEmpty(name))
      throw new ArgumentException(StringLookup.GetString(988782860), StringLookup.GetString(988782888));

    var property = new TableEntityProperty();
    property.SetName(name);
    property.SetType(type);
    property.SetValue(value);
    return property;
  }

  public ITableEntityID ID {
    get {
      return this.GetEntityId();
    }
  }

  /// <summary>
  /// Returns the stored key object itself, so SetRowKey and SetPartitionKey change what ID reports.
  /// </summary>
  internal TableEntityKey GetEntityId() {
    return this.id;
  }

  private void SetID(TableEntityKey value) {
    this.id = value;
  }

  internal string GetRowKey() {
    return this.GetEntityId().GetRowKey();
  }

  internal void SetRowKey(string value) {
    this.GetEntityId().SetRowKey(value);
  }

  internal string GetPartitionKey() {
    return this.GetEntityId().GetPartitionKey();
  }

  internal void SetPartitionKey(string value) {
    this.GetEntityId().SetPartitionKey(value);
  }

  public DateTime Timestamp {
    get {
      return this.timestamp;
    }
  }

  public void SetTimestamp(DateTime value) {
    this.timestamp = value;
  }

  public bool HasProperties {
    get {
      // With no collection yet, null > 0 evaluates to false, so this reports false without
      // allocating one.
      return this.properties?.Count > 0;
    }
  }

  public PropertyCollection Properties {
    get {
      if (this.properties == null)
        this.properties = new PropertyCollection(
          PropertyCreator,
          StringComparer.Ordinal
        );

      return this.properties;
    }
  }

  public TableEntityFlags Flags {
    get {
      return this.flags;
    }
  }

  public void SetFlags(TableEntityFlags value) {
    this.flags = value;
  }
}
