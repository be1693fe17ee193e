/*
 * A mutable tool window description: the Set methods fill in the values and the IToolWindow
 * properties expose them read-only.
 */
using JalvaDor.Contracts.Shell.ToolWindows;

sealed class ToolWindowModel :
	IToolWindow
{
	string m_Id;
	string m_ProviderId;
	string m_ServiceId;
	string m_Header;
	object m_Image;
	object m_UI;

	/// <summary>
	/// The getter returns this same instance every time, so any change a caller makes to it is seen
	/// by every later reader.
	/// </summary>
	ToolWindowPositioningInfo m_InitialPositioningInfo = new ToolWindowPositioningInfo()
	{
		DockLocation = ToolWindowDockLocation.DockedLeftBottom
	};

	public string ID
	{
		get { return m_Id; }
	}

	public void SetId(string id)
	{
		this.m_Id = id;
	}

	public string ProviderID
	{
		get { return this.m_ProviderId; }
	}

	public void SetProviderId(string id)
	{
		this.m_ProviderId = id;
	}

	public string ServiceID
	{
		get { return this.m_ServiceId; }
	}

	public void SetServiceId(string id)
	{
		this.m_ServiceId = id;
	}

	public string Header
	{
		get { return this.m_Header; }
	}

	public void SetHeader(string header)
	{
		this.m_Header = header;
	}

	/// <summary>
	/// The explicit interface implementation makes the title always equal to the header set through
	/// SetHeader.
	/// </summary>
	string IToolWindow.Title
	{
		get { return Header; }
	}

	public object Image
	{
		get { return this.m_Image; }
	}

	public void SetImage(object image)
	{
		this.m_Image = image;
	}

	public object UI
	{
		get { return this.m_UI; }
	}

	public void SetUi(object ui)
	{
		this.m_UI = ui;
	}

	public ToolWindowPositioningInfo InitialPositioningInfo
	{
		get { return m_InitialPositioningInfo; }
	}
}
