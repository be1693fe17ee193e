/// <summary>
/// Holds a primary tree node, a tool window, an arbitrary tag and an enabled flag, each read and
/// written through get and set methods that do no checking.
/// </summary>
sealed class ViewState
{
	CloudTreeNode primaryItem;
	ToolWindow window;
	object tag;
	bool isEnabled;

	public CloudTreeNode GetPrimaryItem ()
	{
		return primaryItem;
	}

	public void SetPrimaryItem (CloudTreeNode value)
	{
		primaryItem = value;
	}

	public ToolWindow GetToolWindow ()
	{
		return window;
	}

	public void SetToolWindow (ToolWindow value)
	{
		window = value;
	}

	public object GetTag ()
	{
		return tag;
	}

	public void SetTag (object value)
	{
		tag = value;
	}

	public bool GetIsEnabled ()
	{
		return isEnabled;
	}

	public void SetIsEnabled (bool value)
	{
		isEnabled = value;
	}
}
