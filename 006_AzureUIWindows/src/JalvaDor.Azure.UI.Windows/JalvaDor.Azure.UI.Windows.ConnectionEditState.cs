/*
 * Holds a connection edit in progress: the project, the ConnectionEditMode value and a validity
 * flag that starts false. Each is exposed through a plain get/set method pair with no checks or
 * events.
 */
using JalvaDor.Contracts.Projects;

internal sealed class ConnectionEditState
{
	#region Private Fields

	private IProject project;
	private ConnectionEditMode connection;
	private bool isValid;

	#endregion

	#region Public Methods

	public IProject GetProject()
	{
		return project;
	}

	public void SetProject(IProject value)
	{
		project = value;
	}

	public ConnectionEditMode GetConnection()
	{
		return connection;
	}

	public void SetConnection(ConnectionEditMode value)
	{
		connection = value;
	}

	public bool IsValid()
	{
		return isValid;
	}

	public void SetValid(bool value)
	{
		isValid = value;
	}

	#endregion
}
