/*
 * Bucket locations whose names match the SDK BucketLocation members that
 * GoogleBucketLocationConverter maps one to one.
 */
namespace JalvaDor.Google.Contracts.Region
{
  public enum GoogleBucketLocation
  {
    US,
    EU,
    US_EAST1,
    US_EAST2,
    US_EAST3,
    US_CENTRAL1,
    US_CENTRAL2,
    US_WEST1
  }
}
