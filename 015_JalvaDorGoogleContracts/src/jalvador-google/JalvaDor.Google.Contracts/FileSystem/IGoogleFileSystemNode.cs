/*
 * Adds Google-specific data to a file-system node: a settable ETag and bucket location and a
 * read-only storage class, each named like a GoogleFileSystemNodeProperties flag.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Google.Contracts.FileSystem.StorageClass;
using JalvaDor.Google.Contracts.Region;

namespace JalvaDor.Google.Contracts.FileSystem
{
  public interface IGoogleFileSystemNode : IFileSystemNode
  {
    string ETag { get; set; }

    IGoogleStorageClassInfo BucketStorageClass { get; }

    IGoogleBucketLocationInfo BucketLocation { get; set; }
  }
}
