using System;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
	/// <summary>
	/// Represents a data related to event that is raised when recent locations of a project have changed.
	/// </summary>
	public class FileSystemRecentLocationsChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="projectID">Project id on which the event was occured</param>
		public FileSystemRecentLocationsChangedEventArgs(string projectID)
		{
			ProjectId_set(projectID);
		}

		private string _projectId;

		/// <summary>
		/// The project ID on which recent locations have changed
		/// </summary>
		public string ProjectID
		{
			get { return _projectId; }
		}

		private void ProjectId_set(string value)
		{
			_projectId = value;
		}
	}
}
