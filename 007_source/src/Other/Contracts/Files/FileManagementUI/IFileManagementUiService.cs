/*
 * Hands out a file manager UI instance.
 */
namespace JalvaDor.Contracts.Files.FileManagementUI
{
    public interface IFileManagementUiService
    {
        IFileManagementUi GetFileManagementUi();
    }
}
