/*
 * Holds the values a tool window reports through IToolWindow: IDs, header, image, UI object and
 * initial docking. Each value is written by its Set method and read through a get-only property.
 * Fields stay null until set.
 */
using System;
using JalvaDor.Contracts.Shell.ToolWindows;

sealed class DefaultToolWindow : IToolWindow
{
	string m_ID;

	public String ID
	{
		get
		{
			return m_ID;
		}
	}

	/// <summary>
	/// The Set methods overwrite without checks and accept null, so the public properties stay
	/// read-only to callers.
	/// </summary>
	public void SetID(string value)
	{
		m_ID = value;
	}

	string m_ProviderID;

	public String ProviderID
	{
		get
		{
			return m_ProviderID;
		}
	}

	public void SetProviderID(string value)
	{
		m_ProviderID = value;
	}

	string m_ServiceID;

	public String ServiceID
	{
		get
		{
			return m_ServiceID;
		}
	}

	public void SetServiceID(string value)
	{
		m_ServiceID = value;
	}

	string m_Title;

	public String Header
	{
		get
		{
			return m_Title;
		}
	}

	public void SetHeader(string value)
	{
		m_Title = value;
	}

	/// <summary>
	/// Title is implemented explicitly and forwards to Header, so both return what SetHeader
	/// stored.
	/// </summary>
	string IToolWindow.Title
	{
		get
		{
			return Header;
		}
	}

	object m_Image;

	public object Image
	{
		get
		{
			return m_Image;
		}
	}

	public void SetImage(object value)
	{
		m_Image = value;
	}

	object m_UI;

	public object UI
	{
		get
		{
			return m_UI;
		}
	}

	public void SetUI(object value)
	{
		m_UI = value;
	}

	/// <summary>
	/// Docks on the left by default. The readonly field returns the same instance on every read.
	/// </summary>
	readonly JalvaDor.Contracts.Shell.ToolWindows.ToolWindowPositioningInfo m_InitialPositioningInfo = new JalvaDor.Contracts.Shell.ToolWindows.ToolWindowPositioningInfo
	{
		DockLocation = JalvaDor.Contracts.Shell.ToolWindows.ToolWindowDockLocation.Left,
	};

	public JalvaDor.Contracts.Shell.ToolWindows.ToolWindowPositioningInfo InitialPositioningInfo
	{
		get { return m_InitialPositioningInfo; }
	}
}
