namespace JalvaDor.Contracts.Files.BulkOperations.Rename
{
	/// <summary>
	/// Specifies the parameters for rename operation.
	/// </summary>
	public class RenameFileListBuilderParameters
	{
		/// <summary>
		/// Gets or sets the project to work with.
		/// </summary>
		public JalvaDor.Contracts.Projects.IProject Project
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the service name on which the rename operation should be executed.
		/// </summary>
		public string /*!*/ServiceName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets identifier of source file system node to rename.
		/// </summary>
		public string /*!*/SourceFileNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets new identifier of renamed node. 
		/// Can be a simple name or a full path.
		/// </summary>
		public string /*!*/TargetFileNodeID
		{
			get;
			set;
		}

		readonly Annotations m_Annotations = new Annotations();

		/// <summary>
		/// Gets an object which allows to attach interested parties annotations to this operation.
		/// </summary>
		public Annotations Annotations
		{
			get { return m_Annotations; }
		}
	}
}
