/*
 * Pairs a bucket location with a description string for it.
 */
namespace JalvaDor.Google.Contracts.Region
{
  public interface IGoogleBucketLocationInfo
  {
    GoogleBucketLocation Location { get; }

    string Description { get; }
  }
}
