internal sealed class ResourceLocator
{
	private readonly string _algorithmKey;
	private readonly string _parameters;
	private readonly HelpViewTarget _kind;
	private readonly int _combinedKind;
	private readonly object _parametersObject;

	public ResourceLocator(string algorithmKey)
	{
		_algorithmKey = algorithmKey;
		_parameters = string.Empty;
		_kind = HelpViewTarget.TableOfContents;
		_parametersObject = null!;
		_combinedKind = 1;
	}

	public ResourceLocator(string algorithmKey, string parameters)
	{
		_algorithmKey = algorithmKey;
		_parameters = parameters;
		_kind = HelpViewTarget.TableOfContents;
		_parametersObject = null!;
		_combinedKind = 2;
	}

	public ResourceLocator(string algorithmKey, HelpViewTarget kind)
	{
		_algorithmKey = algorithmKey;
		_parameters = string.Empty;
		_kind = kind;
		_parametersObject = null!;
		_combinedKind = 3;
	}

	public ResourceLocator(string algorithmKey, HelpViewTarget kind, object parametersObject)
	{
		_algorithmKey = algorithmKey;
		_parameters = string.Empty;
		_kind = kind;
		_parametersObject = parametersObject;
		_combinedKind = 4;
	}

	public override string ToString()
	{
		return "AlgorithmKey = " + _algorithmKey + ", Parameters = " + _parameters + ", Kind = " + _kind.ToString() + ")";
	}

	public string GetPath()
	{
		return _algorithmKey;
	}

	public string GetAnchor()
	{
		return _parameters;
	}

	public HelpViewTarget GetTarget()
	{
		return _kind;
	}

	public int GetConstructorKind()
	{
		return _combinedKind;
	}

	public object GetData()
	{
		return _parametersObject;
	}
}
