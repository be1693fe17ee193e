/*
 * Builds a fixed table of two storage classes once, in the constructor: Standard and
 * DurableReducedAvailability, each with a description taken from a resource string. The table is
 * then only read: it lists all entries, gives Standard as the default, and looks up an entry by
 * class.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Google.Contracts.FileSystem.StorageClass;
using JalvaDor.Google.Files.FileSystem.StorageClass;

[Export(typeof(IGoogleStorageClassService))]
internal sealed class GoogleStorageClassService :
    IGoogleStorageClassService
{
    private Dictionary<GoogleStorageClass, GoogleStorageClassInfo> storageClasses;

    public GoogleStorageClassService()
    {
        var classes = new Dictionary<GoogleStorageClass,
            GoogleStorageClassInfo>();

        var standardInfo = new GoogleStorageClassInfo {
            StorageClass = GoogleStorageClass.Standard
        };
        standardInfo.SetDescription(ResourceStrings.ml(-421963660));
        classes.Add(GoogleStorageClass.Standard, standardInfo);

        var nearlineInfo = new GoogleStorageClassInfo {
            StorageClass = GoogleStorageClass.DurableReducedAvailability
        };
        nearlineInfo.SetDescription(ResourceStrings.ml(-421963643));
        classes.Add(GoogleStorageClass.DurableReducedAvailability, nearlineInfo);

        storageClasses = classes;
    }

    public IEnumerable<IGoogleStorageClassInfo>
        StorageClasses
    {
        get
        {
            return storageClasses.Values;
        }
    }

    public GoogleStorageClass DefaultStorageClass
    {
        get
        {
            return GoogleStorageClass.Standard;
        }
    }

    public IGoogleStorageClassInfo
        GetStorageClassInfo(GoogleStorageClass storageClass)
    {
        // The dictionary indexer throws KeyNotFoundException for any class other than the two
        // added in the constructor.
        return storageClasses[storageClass];
    }
}
