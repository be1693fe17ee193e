/*
 * Contract for a project's file system context information: which operations are allowed on a
 * node, the wording used for files, containers and nodes, and checks on proposed node names. The
 * Can checks take either the node itself or its parent, as each parameter name states.
 */
namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	public interface IFileSystemContextInfoProvider
	{
		bool CanOpen(string fileNodeID);
		bool CanDelete(string parentFileNodeID);
		bool CanRename(string fileNodeID);
		bool CanCreateDirectory(string parentFileNodeID);
		bool CanCopyFrom(string sourceFileNodeID);

		/// <summary>
		/// Passing TermCompositionFlags.Plural asks for the plural form of the term; None is the
		/// default.
		/// </summary>
		string GetChildFileTerm(string parentFileNodeID,
								TermCompositionFlags flags = TermCompositionFlags.None);
		string GetChildContainerTerm(string parentFileNodeID,
									 TermCompositionFlags flags = TermCompositionFlags.None);
		string GetFileSystemNodeTerm(string fileNodeID,
									 TermCompositionFlags flags = TermCompositionFlags.None);



		FileSystemNodeNameValidationResult ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);
	}
}
