/*
 * Converts bucket locations between the client SDK's BucketLocation and this contract's
 * GoogleBucketLocation, member by member under the same names. Both directions cover the same
 * eight locations, so a value round-tripped through ToSdkValue and FromSdkValue comes back
 * unchanged. Any other value throws InvalidOperationException instead of being mapped to a guess.
 */
using JalvaDor.Google.Client.Storage.Data;
using System;

namespace JalvaDor.Google.Contracts.Region
{
  public static class GoogleBucketLocationConverter
  {
    /// <summary>
    /// Matches by member, not by numeric value: BucketLocation.US_EAST2 returns
    /// GoogleBucketLocation.US_EAST2 even if the two enums number their members differently.
    /// </summary>
    public static GoogleBucketLocation FromSdkValue(BucketLocation value)
    {
      switch (value)
      {
        case BucketLocation.US: return GoogleBucketLocation.US;
        case BucketLocation.EU: return GoogleBucketLocation.EU;
        case BucketLocation.US_EAST1: return GoogleBucketLocation.US_EAST1;
        case BucketLocation.US_EAST2: return GoogleBucketLocation.US_EAST2;
        case BucketLocation.US_EAST3: return GoogleBucketLocation.US_EAST3;
        case BucketLocation.US_CENTRAL1: return GoogleBucketLocation.US_CENTRAL1;
        case BucketLocation.US_CENTRAL2: return GoogleBucketLocation.US_CENTRAL2;
        case BucketLocation.US_WEST1: return GoogleBucketLocation.US_WEST1;
        // An unmapped SDK value fails here instead of falling back to a default location; the
        // message embeds the value.
        default: throw new InvalidOperationException($"Не известный или не поддерживаемый тип геолокации '{value}'.");
      }
    }

    public static BucketLocation ToSdkValue(GoogleBucketLocation value)
    {
      switch (value)
      {
        case GoogleBucketLocation.US: return BucketLocation.US;
        case GoogleBucketLocation.EU: return BucketLocation.EU;
        case GoogleBucketLocation.US_EAST1: return BucketLocation.US_EAST1;
        case GoogleBucketLocation.US_EAST2: return BucketLocation.US_EAST2;
        case GoogleBucketLocation.US_EAST3: return BucketLocation.US_EAST3;
        case GoogleBucketLocation.US_CENTRAL1: return BucketLocation.US_CENTRAL1;
        case GoogleBucketLocation.US_CENTRAL2: return BucketLocation.US_CENTRAL2;
        case GoogleBucketLocation.US_WEST1: return BucketLocation.US_WEST1;
        // Reached only for values outside the eight members, for example (GoogleBucketLocation)8,
        // since US through US_WEST1 are 0 to 7.
        default: throw new InvalidOperationException($"Не известный или не поддерживаемый тип геолокации '{value}'.");
      }
    }
  }
}
