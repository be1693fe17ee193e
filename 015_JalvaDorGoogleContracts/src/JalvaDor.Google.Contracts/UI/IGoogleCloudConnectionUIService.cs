/*
 * Images and an icon reference for the Cloud Explorer connection UI; both images are typed as
 * object.
 */
namespace JalvaDor.Google.Contracts.UI
{
  public interface IGoogleCloudConnectionUIService
  {
    object CloudExplorerConnectionImage { get; }

    string CloudExplorerConnectionIconReference { get; }

    object CloudExplorerBlobStorageImage { get; }
  }
}
