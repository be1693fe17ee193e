/*
 * Catalogue of bucket locations: a default, all locations, a separate StandardLocations list, and
 * lookup of one location's info.
 */
using System.Collections.Generic;

namespace JalvaDor.Google.Contracts.Region
{
  public interface IGoogleRegionService
  {
    GoogleBucketLocation DefaultLocation { get; }

    IEnumerable<IGoogleBucketLocationInfo> Locations { get; }

    IEnumerable<IGoogleBucketLocationInfo> StandardLocations { get; }

    IGoogleBucketLocationInfo GetLocationInfo(GoogleBucketLocation location);
  }
}
