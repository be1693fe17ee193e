/*
 * Pairs a storage class with a description string for it.
 */
namespace JalvaDor.Google.Contracts.FileSystem.StorageClass
{
  public interface IGoogleStorageClassInfo
  {
    GoogleStorageClass StorageClass { get; }

    string Description { get; }
  }
}
