using System;

namespace JalvaDor.Contracts.Files.FileSystem.Monitoring
{
	using Projects;

	/// <summary>
	/// Represents a data associated with an event that was raised when a file system node has been changed on a file system provider.
	/// </summary>
	public class FileSystemNodeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The node ID that was set at the time of file rename.
		/// </summary>
		public string OldFileNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// The ID of node that was affected by the change.
		/// </summary>
		public string FileNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// The project on which the change occurred.
		/// </summary>
		public IProject Project
		{
			get;
			set;
		}

		/// <summary>
		/// The type of node change.
		/// </summary>
		public FileSystemNodeChangeType ChangeType
		{
			get;
			set;
		}

		private Annotations m_Annotations = new Annotations();

		/// <summary>
		/// Gets an object which allows to attach interested parties annotations to this operation.
		/// </summary>
		public Annotations Annotations
		{
			get { return m_Annotations; }
		}

		void Annotations_set(Annotations value)
		{
			m_Annotations = value;
		}

		/// <summary>
		/// Gets or sets the hint to the operation in order to select file system nodes.
		/// </summary>
		public string[] FileNodeIDsSelectionHint
		{
			get;
			set;
		}
	}
}
