/*
 * Event data naming the project and the ID of the container node that became unavailable.
 */
using System;

using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.Monitoring
{
	public class FileSystemContainerBecameUnavailableEventArgs : EventArgs
	{
		public IProject Project { get; set; }
		public string ContainerNodeID { get; set; }
	}
}
