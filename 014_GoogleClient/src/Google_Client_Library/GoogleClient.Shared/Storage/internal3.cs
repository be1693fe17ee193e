/*
 * Holds a storage-info value of type s, a label and a timestamp; getters are public and setters
 * internal, so only this assembly fills them.
 */
using System;

internal sealed class RequestMetadata
{
	private s storageInfo;
	private string label;
	private DateTime timestamp;

	internal RequestMetadata()
	{
	}

	public s GetStorageInfo() { return storageInfo; }
	internal void SetStorageInfo(s value) { storageInfo = value; }
	public string GetLabel() { return label; }
	internal void SetLabel(string value) { label = value; }
	public DateTime GetTimestamp() { return timestamp; }
	internal void SetTimestamp(DateTime value) { timestamp = value; }
}
