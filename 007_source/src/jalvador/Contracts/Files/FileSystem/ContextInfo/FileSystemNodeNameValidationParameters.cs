namespace JalvaDor.Contracts.Files.FileSystem.ContextInfo
{
	using Provider;

	/// <summary>
	/// Represents a set of parameters used to validate a file system node name.
	/// </summary>
	public class FileSystemNodeNameValidationParameters
	{
		/// <summary>
		/// Gets or sets the node name of file system to validate.
		/// </summary>
		public string NodeName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of node over which the name validation is performed.
		/// </summary>
		public FileSystemNodeType NodeType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier of parent file system node.
		/// </summary>
		public string ParentID
		{
			get;
			set;
		}
	}
}
