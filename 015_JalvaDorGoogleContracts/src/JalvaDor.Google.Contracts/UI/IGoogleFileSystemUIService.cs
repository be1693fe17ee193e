/*
 * Small and large bucket images, both typed as object.
 */
namespace JalvaDor.Google.Contracts.UI
{
  public interface IGoogleFileSystemUIService
  {
    object BucketSmallImage { get; }

    object BucketLargeImage { get; }
  }
}
