/*
 * Keeps the state of one storage service's tool window: its explorer node, window, service type,
 * UI object and open flag. It also builds the window text. GetToolWindowText chooses a base string
 * by service type, appends the connection part, and formats it together with the path. The last
 * non-null connection part is remembered so that later calls with null reuse it.
 */
using System;
using JalvaDor.Azure.Contracts.UI;

sealed class ServiceToolWindowItem
{
	CloudExplorerNode m_Panel;
	DefaultToolWindow m_StoragePathEx;
	AzureStorageServiceType m_ServiceType;
	object m_StoredSnapshot;
	bool m_ChangesApplied;
	string m_Path;

	public CloudExplorerNode GetProjectRecord() =>
		m_Panel;

	public void Init(CloudExplorerNode value) =>
		m_Panel = value;

	public DefaultToolWindow GetToolWindow() =>
		m_StoragePathEx;

	public void Init(DefaultToolWindow value) =>
		m_StoragePathEx = value;

	public AzureStorageServiceType GetServiceType() =>
		m_ServiceType;

	public void Init(AzureStorageServiceType value) =>
		m_ServiceType = value;

	public object GetToolWindowUI() =>
		m_StoredSnapshot;

	public void Init(object value) =>
		m_StoredSnapshot = value;

	public bool IsOpened() =>
		m_ChangesApplied;

	public void SetOpenStatus(bool value) =>
		m_ChangesApplied = value;

	public string StorageName { get; }

	public string GetToolWindowText(string path, string cs)
	{
		string baseUri = null;

		// An unsupported service type throws before m_Path is touched.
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

		// Any non-null cs replaces the remembered value, an empty one included, while null keeps
		// it; e.g. a call with "X" appends and stores "X", then a call with null appends the
		// stored "X".
		if (cs != null)
			m_Path = cs;

		if (!String.IsNullOrEmpty(cs))
			baseUri += cs;
		else if (m_Path != null)
			baseUri += m_Path;

		return String.Format(StringLookup.GetString(988789914), path, baseUri);
	}
}
