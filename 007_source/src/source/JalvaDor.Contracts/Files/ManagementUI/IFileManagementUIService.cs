/*
 * Returns a file management UI instance.
 */
namespace JalvaDor.Contracts.Files.ManagementUI
{
    public interface IFileManagementUIService
    {
		IFileManagementUI GetFileManagementUI();
	}
}
