/*
 * Three kinds of storage object; Bucket is first, so it is the default value 0.
 */
namespace JalvaDor.Google.Contracts.FileSystem
{
  public enum GoogleFileSystemObjectType
  {
    Bucket,
    Directory,
    File
  }
}
