/*
 * Per-storage contract with yes-or-no checks for delete, rename, directory creation and copying
 * from or to a place, display terms for nodes and their children, and name validation. CanDelete,
 * CanCreateDirectory and CanCopyTo take a parent's id, while CanRename and CanCopyFrom take the
 * node's own id. CanCopyTo also takes the source node type, so a target can accept some node types
 * and refuse others.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextInfoProvider
    {
        bool CanDelete(string parentFileNodeId);

        bool CanRename(string fileNodeId);

        bool CanCreateDirectory(string parentFileNodeId);

        bool CanCopyFrom(string sourceFileNodeId);
        bool CanCopyTo(string parentFileNodeId, FileSystemNodeType sourceNodeTypes);

        string GetChildFileTerm(string parentFileNodeId);
        string GetChildContainerTerm(string parentFileNodeId);
        string GetFileSystemNodeTerm(string fileNodeId);

        FileSystemNodeNameValidationResult ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);
    }
}
