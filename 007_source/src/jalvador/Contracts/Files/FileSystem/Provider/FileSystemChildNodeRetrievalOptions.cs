namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	using Contexts;

	/// <summary>
	/// Options related to obtaining file system child nodes.
	/// </summary>
	public class FileSystemChildNodeRetrievalOptions
	{
		/// <summary>
		/// Default options.
		/// </summary>
		public static readonly FileSystemChildNodeRetrievalOptions Default = new FileSystemChildNodeRetrievalOptions
			{
				FilterPattern = С.NameFilterAll,
				NodeTypeFilter = FileSystemNodeType.None,
				RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly,
				Flags = FileSystemChildNodeRetrievalFlags.None
			};

		/// <summary>
		/// Gets or sets the pattern to search for collecting child nodes.
		/// </summary>
		public string FilterPattern
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a combination of flags that specify
		/// the types of nodes that should be retrieved as child nodes.
		/// </summary>
		public FileSystemNodeType NodeTypeFilter
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the mode of retrieval of child file system nodes.
		/// </summary>
		public FileSystemChildNodeRetrievalMode RetrievalMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets additional flags which affect file system node retrieval inside the provider.
		/// </summary>
		public FileSystemChildNodeRetrievalFlags Flags
		{
			get;
			set;
		}
	}
}
