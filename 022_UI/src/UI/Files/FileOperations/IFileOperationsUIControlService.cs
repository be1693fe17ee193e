/*
 * Contract for showing the UI of four file operations (copy or move, rename, delete, create
 * directory), each configured by its own parameter object.
 */
using System.Windows;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations {
    public interface IFileOperationsUIControlService {
        void ShowCopyOrMoveUI(CopyOrMoveUIParameters parameters);
        void ShowRenameUI(RenameUIParameters parameters);
        void ShowDeleteUI(DeleteUIParameters parameters);
        void ShowCreateDirectoryUI(CreateDirectoryUIParameters parameters);
    }
}
