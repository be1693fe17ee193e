/*
 * Exposes two images for the cloud explorer, typed as object.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public interface IAmazonCloudConnectionUiService
    {
        object CloudExplorerConnectionImage { get; }
        object CloudExplorerBlobStorageImage { get; }
    }
}
