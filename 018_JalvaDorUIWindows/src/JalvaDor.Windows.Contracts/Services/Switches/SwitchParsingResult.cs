using System;

using JalvaDor.Contracts.Data.Storage.Synchronized;

internal sealed class SyncOptions
{
	private Guid? _sessionIndex;
	private bool? _associateFileTypes;
	private ISynchronizedStorageProvider[] _storageProviders;

	public SyncOptions() { }

	public Guid? GetSyncId()
	{
		return _sessionIndex;
	}

	public void SetSyncId(Guid? value)
	{
		_sessionIndex = value;
	}

	public bool? GetEnabled()
	{
		return _associateFileTypes;
	}

	public void SetEnabled(bool? value)
	{
		_associateFileTypes = value;
	}

	public ISynchronizedStorageProvider[] GetProviders()
	{
		return _storageProviders;
	}

	public void SetProviders(ISynchronizedStorageProvider[] value)
	{
		_storageProviders = value;
	}
}
