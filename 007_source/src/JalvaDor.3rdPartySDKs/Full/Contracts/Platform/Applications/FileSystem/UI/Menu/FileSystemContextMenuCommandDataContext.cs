/*
 * Groups a project, a service name, an array of file node IDs and the current location ID into one
 * settable object. All four start null, and the getter returns the stored array itself, so changes
 * to it are seen here.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Menu
{
	public class FileSystemContextMenuCommandDataContext
	{
		private Projects.IProject _project;

		private string _serviceName;
		private string[] _fileNodeIDs;
		private string _currentLocationID;
		public FileSystemContextMenuCommandDataContext()
		{
		}
		public Projects.IProject Project
		{
			get { return _project; }
			set { _project = value; }
		}
		public string ServiceName
		{
			get { return _serviceName; }
			set { _serviceName = value; }
		}
		public string[] FileNodeIDs
		{
			get { return _fileNodeIDs; }
			set { _fileNodeIDs = value; }
		}
		public string CurrentLocationID
		{
			get { return _currentLocationID; }
			set { _currentLocationID = value; }
		}
	}
}
