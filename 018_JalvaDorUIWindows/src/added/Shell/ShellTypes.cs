// The same classes as in src/UI/JalvaDor.UI.Windows/PropertyEditing/PropertyValueEditorHost.cs, which stays out of the
// build (it holds the obfuscator's TypedValue family, which nothing calls): the main window's close-tab event
// arguments and the tool windows' tab header.
using System;

internal sealed class ObjectEventArgs : EventArgs
{
	private object value;

	public ObjectEventArgs()
	{
	}

	public object GetValue()
	{
		return value;
	}

	public void SetValue(object value)
	{
		this.value = value;
	}
}

internal sealed class ToolWindowTabHeader : JalvaDor.Contracts.Shell.ToolWindows.IToolWindowTabHeader
{
	private object image;

	private string title;

	public ToolWindowTabHeader()
	{
	}

	public object Image
	{
		get
		{
			return image;
		}
		set
		{
			image = value;
		}
	}

	public string Title
	{
		get
		{
			return title;
		}
	}

	public void SetTitle(string value)
	{
		title = value;
	}
}
