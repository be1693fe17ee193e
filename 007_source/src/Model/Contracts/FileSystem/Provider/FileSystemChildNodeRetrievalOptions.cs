/*
 * Settings for a child node listing: a filter pattern, a node type filter, a retrieval mode and
 * extra flags.
 */
namespace JalvaDor.Contracts.FileSystem.Provider
{
	public class FileSystemChildNodeRetrievalOptions
	{
		public FileSystemChildNodeRetrievalOptions()
		{
		}

		/// <summary>
		/// Shared static instance with pattern "*", NodeTypeFilter None, direct children only and
		/// no flags. Its setters are public, so changing it changes the default for every caller
		/// that uses it.
		/// </summary>
		public static readonly FileSystemChildNodeRetrievalOptions Default = new FileSystemChildNodeRetrievalOptions
		{
			FilterPattern = "*",
			NodeTypeFilter = FileSystemNodeType.None,
			RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly,
			Flags = FileSystemChildNodeRetrievalFlags.None
		};


		public string FilterPattern { get; set; }

		public FileSystemNodeType NodeTypeFilter { get; set; }

		public FileSystemChildNodeRetrievalMode RetrievalMode { get; set; }

		public FileSystemChildNodeRetrievalFlags Flags { get; set; }
	}
}
