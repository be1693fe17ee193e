/*
 * Storage service kinds; Blob is the only member, so it is also the default value.
 */
namespace JalvaDor.Google.Contracts.UI
{
  public enum GoogleStorageServiceType
  {
    Blob
  }
}
