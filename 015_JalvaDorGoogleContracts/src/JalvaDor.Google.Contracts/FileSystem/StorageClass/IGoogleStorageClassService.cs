/*
 * Catalogue of storage classes: a default class, the list of class infos, and lookup of one
 * class's info by its enum value.
 */
using System.Collections.Generic;

namespace JalvaDor.Google.Contracts.FileSystem.StorageClass
{
  public interface IGoogleStorageClassService
  {
    GoogleStorageClass DefaultStorageClass { get; }

    IEnumerable<IGoogleStorageClassInfo> StorageClasses { get; }

    IGoogleStorageClassInfo GetStorageClassInfo(GoogleStorageClass storageClass);
  }
}
