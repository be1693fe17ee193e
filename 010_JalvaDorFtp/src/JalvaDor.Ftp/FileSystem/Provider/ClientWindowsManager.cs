/*
 * Holds the data of one tool window behind the IToolWindow contract. Values are set through Set
 * methods and read back through read-only properties, and the interface's Title returns Header.
 */
using JalvaDor.Contracts.Shell.ToolWindows;

sealed class ToolWindow : IToolWindow
{
	string iid;
	string iprid;
	string isid;
	string ih;
	object iimage;
	object icontrol;
	/// <summary>
	/// Every instance starts with left docking, and no method here replaces this value.
	/// </summary>
	ToolWindowPositioningInfo iinitialPositioningInfo = new ToolWindowPositioningInfo {
		DockLocation = ToolWindowDockLocation.Left
	};

	public string ID {
		get { return iid; }
	}

	public void SetId (string a)
	{
		iid = a;
	}

	public string ProviderID {
		get { return iprid; }
	}

	public void SetProviderId (string a)
	{
		iprid = a;
	}

	public string ServiceID {
		get { return isid; }
	}

	public void SetServiceId (string a)
	{
		isid = a;
	}

	public string Header {
		get { return ih; }
	}

	public void SetHeader (string a)
	{
		ih = a;
	}

	string IToolWindow.Title {
		get { return Header; }
	}

	public object Image {
		get { return iimage; }
	}

	public void SetImage (object a)
	{
		iimage = a;
	}

	public object UI {
		get { return icontrol; }
	}

	public void SetUI (object a)
	{
		icontrol = a;
	}

	public ToolWindowPositioningInfo InitialPositioningInfo {
		get { return iinitialPositioningInfo; }
	}
}
