using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using JalvaDor.Contracts.Tables.Provider;

internal sealed class EntityRow : INotifyPropertyChanged
{
	private ITableEntityID _id;
	private DateTime _timestampUtc;
	private ObservableCollection<EntityPropertyValue> _properties;
	private bool _displayOverflowMessage;

	public EntityRow() { }

	public EntityRow(IEnumerable<EntityPropertyValue> properties)
	{
		_properties = new ObservableCollection<EntityPropertyValue>(properties);
	}

	public ITableEntityID ID
	{
		get => _id;
		set => _id = value;
	}

	public DateTime TimestampUtc
	{
		get => _timestampUtc;
		set => _timestampUtc = value;
	}

	public ObservableCollection<EntityPropertyValue> Properties
	{
		get
		{
			_properties ??= new ObservableCollection<EntityPropertyValue>();
			return _properties;
		}
	}

	public bool DisplayOverflowMessage
	{
		get => _displayOverflowMessage;
		set
		{
			if (_displayOverflowMessage == value)
				return;

			_displayOverflowMessage = value;
			OnPropertyChanged(ResourceStrings.GetString(1711097714));
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void OnPropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
