/*
 * Supplies the cloud explorer's connection and blob storage images, typed as object.
 */
namespace JalvaDor.Amazon.Contracts.UI
{
    public interface IAmazonCloudConnectionUiService
    {
        object CloudExplorerConnectionImage { get; }

        object CloudExplorerBlobStorageImage { get; }
    }
}
