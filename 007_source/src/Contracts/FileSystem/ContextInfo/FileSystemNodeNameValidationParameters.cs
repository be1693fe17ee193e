/*
 * Input for ValidateFileSystemNodeName: the proposed name, the node's type and the ID of its
 * parent.
 */
using JalvaDor.Contracts.FileSystem.Provider;

namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	public class FileSystemNodeNameValidationParameters
	{
		public string NodeName { get; set; }
		public FileSystemNodeType NodeType { get; set; }
		public string ParentID { get; set; }
	}
}
