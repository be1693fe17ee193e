/*
 * Data a file system context menu command works on: the project, the node IDs, and the current
 * location.
 */
using JalvaDor.Contracts.Projects;


namespace JalvaDor.Contracts.FileSystem.UI.ContextMenu
{
	public class FileSystemContextMenuCommandDataContext
	{
		public IProject Project { get; set; }
		public string[] FileNodeIDs { get; set; }
		public string CurrentLocationID { get; set; }
	}
}
