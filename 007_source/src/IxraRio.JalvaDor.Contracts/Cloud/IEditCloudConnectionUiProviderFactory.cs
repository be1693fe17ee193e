/*
 * Shows the edit-or-create connection UI and reports its outcome as a boolean.
 */
namespace JalvaDor.Contracts.Cloud
{
    public interface IEditOrCreateCloudConnectionUiProvider
    {
        bool ShowEditOrCreateCloudConnectionUi(EditOrCreateCloudConnectionUiParameters parameters);
    }
}
