using System;
using JalvaDor.Azure.Contracts.UI;

sealed class ConnectionStringBuilder
{
	CloudExplorerNode m_Panel;
	DefaultToolWindow m_StoragePathEx;
	AzureStorageServiceType m_ServiceType;
	object m_StoredSnapshot;
	bool m_ChangesApplied;
	string m_Path;

	public CloudExplorerNode GetProjectRecord() =>
		m_Panel;

	public void SetProjectRecord(CloudExplorerNode value) =>
		m_Panel = value;

	public DefaultToolWindow GetStorageAccount() =>
		m_StoragePathEx;

	public void SetStorageAccount(DefaultToolWindow value) =>
		m_StoragePathEx = value;

	public AzureStorageServiceType GetServiceType() =>
		m_ServiceType;

	public void SetServiceType(AzureStorageServiceType value) =>
		m_ServiceType = value;

	public object GetTag() =>
		m_StoredSnapshot;

	public void SetTag(object value) =>
		m_StoredSnapshot = value;

	public bool GetIsDefaultAccount() =>
		m_ChangesApplied;

	public void SetIsDefaultAccount(bool value) =>
		m_ChangesApplied = value;

	public string BuildConnectionString(string path, string cs)
	{
		string baseUri = null;

		switch (GetServiceType())
		{
			case AzureStorageServiceType.Blob:
				baseUri = StringLookup.GetString(988785809);
				break;

			case AzureStorageServiceType.File:
				baseUri = StringLookup.GetString(988786369);
				break;

			case AzureStorageServiceType.Queue:
				baseUri = StringLookup.GetString(988783195);
				break;

			case AzureStorageServiceType.Table:
				baseUri = StringLookup.GetString(988790136);
				break;

			default:
				throw new IndexOutOfRangeException();
		}

		if (cs != null)
			m_Path = cs;

		if (!String.IsNullOrEmpty(cs))
			baseUri += cs;
		else if (m_Path != null)
			baseUri += m_Path;

		return String.Format(StringLookup.GetString(988789914), path, baseUri);
	}
}
