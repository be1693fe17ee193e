// The same classes as in src/UI/JalvaDor.UI.Windows/PropertyEditing/PropertyValueEditorHost.cs, which stays out of the
// build (it holds the obfuscator's TypedValue family, which nothing calls): the main window's close-tab event
// arguments, the tool windows' tab header and the definition of an operation that OperationService runs.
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

internal sealed class OperationDefinition<T>
{
	private string name;

	private object tag;

	private string key;

	private object state;

	private int retryCount;

	private int retryDelay;

	private System.Func<T> syncWork;

	private System.Func<System.Threading.Tasks.Task<T>> asyncWork;

	private System.Action completion;

	private System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> stopHandler;

	public OperationDefinition()
	{
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public object GetTag()
	{
		return tag;
	}

	public void SetTag(object value)
	{
		tag = value;
	}

	public string GetKey()
	{
		return key;
	}

	public void SetKey(string value)
	{
		key = value;
	}

	public object GetState()
	{
		return state;
	}

	public void SetState(object value)
	{
		state = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public int GetRetryDelay()
	{
		return retryDelay;
	}

	public void SetRetryDelay(int value)
	{
		retryDelay = value;
	}

	public System.Func<T> GetSyncWork()
	{
		return syncWork;
	}

	public void SetSyncWork(System.Func<T> value)
	{
		syncWork = value;
	}

	public System.Func<System.Threading.Tasks.Task<T>> GetAsyncWork()
	{
		return asyncWork;
	}

	public void SetAsyncWork(System.Func<System.Threading.Tasks.Task<T>> value)
	{
		asyncWork = value;
	}

	public System.Action GetCompletion()
	{
		return completion;
	}

	public void SetCompletion(System.Action value)
	{
		completion = value;
	}

	public System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> GetStopHandler()
	{
		return stopHandler;
	}

	public void SetStopHandler(System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> value)
	{
		stopHandler = value;
	}

	public void Validate()
	{
		if (GetName() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093797));
		}
		if (GetTag() == null && GetKey() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093978));
		}
		if (GetSyncWork() == null && GetAsyncWork() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093892));
		}
		if (GetRetryCount() < 0)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711094085));
		}
		if (GetRetryDelay() < 0)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711094085));
		}
	}
}
