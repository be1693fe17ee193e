/*
 * Event data describing one file system node change in a project: the kind of change, the affected
 * node ID, an old node ID, a selection hint list and annotations.
 */
using System;

using JalvaDor.Contracts.Projects;


namespace JalvaDor.Contracts.FileSystem.Monitoring
{
	public class FileSystemNodeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Created once per instance and exposed through a getter only, so every handler sees the
		/// same object and cannot replace it.
		/// </summary>
		readonly Annotations _annotations = new Annotations();

		public FileSystemNodeChangedEventArgs() { }

		public string OldFileNodeID { get; set; }
		public string FileNodeID { get; set; }
		public IProject Project { get; set; }
		public FileSystemNodeChangeType ChangeType { get; set; }
		public Annotations Annotations
		{
			get { return this._annotations; }
		}

		public string[] FileNodeIDsSelectionHint { get; set; }
	}
}
