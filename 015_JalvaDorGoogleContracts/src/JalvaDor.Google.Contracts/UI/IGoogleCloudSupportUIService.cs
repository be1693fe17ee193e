/*
 * Supplies the cloud's image, typed as object.
 */
namespace JalvaDor.Google.Contracts.UI
{
  public interface IGoogleCloudSupportUIService
  {
    object CloudImage { get; }
  }
}
