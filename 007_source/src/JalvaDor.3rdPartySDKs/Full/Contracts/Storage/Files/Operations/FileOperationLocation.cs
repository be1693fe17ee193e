/*
 * Identifies where a file operation applies by project, service name and file system node ID, as
 * three plain settable properties that start null.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.Operations
{
	public class FileOperationLocation
	{
		private IProject _project;
		private string _serviceName;
		private string _fileSystemNodeID;

		public FileOperationLocation()
		{
		}

		public IProject Project
		{
			get { return _project; }
			set { _project = value; }
		}

		public string ServiceName
		{
			get { return _serviceName; }
			set { _serviceName = value; }
		}

		public string FileSystemNodeID
		{
			get { return _fileSystemNodeID; }
			set { _fileSystemNodeID = value; }
		}
	}
}
