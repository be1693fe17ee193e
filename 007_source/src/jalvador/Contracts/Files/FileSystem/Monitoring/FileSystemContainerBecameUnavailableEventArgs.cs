using System;

namespace JalvaDor.Contracts.Files.FileSystem.Monitoring
{
	using Projects;

	/// <summary>
	/// Represents a data associated with an event that is raised when a container has been disconnected on a file system provider.
	/// </summary>
	public class FileSystemContainerBecameUnavailableEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the project on which the event was occurred.
		/// </summary>
		public IProject Project
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier of container file system node that became unavailable.
		/// </summary>
		public string ContainerNodeID
		{
			get;
			set;
		}
	}
}
