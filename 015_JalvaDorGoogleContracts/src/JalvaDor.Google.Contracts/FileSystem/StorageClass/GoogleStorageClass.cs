/*
 * Storage classes with explicit values; Standard is 0 and so is the default value.
 */
namespace JalvaDor.Google.Contracts.FileSystem.StorageClass
{
  public enum GoogleStorageClass
  {
    Standard = 0,

    DurableReducedAvailability = 1
  }
}
