/*
 * Lists the file and bucket properties that a single change can target.
 */
namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public enum AmazonFilePropertiesChangeType
    {
        ContentType,
        BucketPolicy,

        BucketAccessLevel,
        BucketDefaultStorageClass,
        StorageClass,
        BucketDefaultServerSideEncryptionMethod,
        ServerSideEncryptionMethod,
        BucketVersioning
    }
}
