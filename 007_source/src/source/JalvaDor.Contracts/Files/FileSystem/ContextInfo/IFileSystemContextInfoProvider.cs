/*
 * Answers capability questions for one file system and builds user-facing terms for files and
 * containers. It also validates paths and node names and proposes names for new or duplicated
 * nodes. Capability checks take a node ID when they concern the node itself and a parent node ID
 * when they concern its children.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.ContextInfo
{
    public interface IFileSystemContextInfoProvider
    {
        bool CanOpen(string nodeID);
		bool CanRename(string nodeID);
		bool CanCreateChildDirectory(string parentNodeID);
        bool CanDeleteChildren(string parentNodeID);
		bool CanReadFrom(string nodeID);
		bool CanDeleteNonEmpty(string parentNodeID);
		/// <summary>
		/// The result is flags, so All, which is File | Container, means both kinds may be
		/// children.
		/// </summary>
		FileSystemNodeType GetAllowedChildNodeTypes(string parentNodeID);

        string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None);
        string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None);
		string GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None);

		string ValidatePath(string path);

        string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);

		string GetNewContainerName(string parentID, uint index);

		string GetDuplicatedNodeID(string nodeID, uint index);

		bool IsRecycleBinSupported { get; }
	}
}
