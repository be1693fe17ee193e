/*
 * Exposes a small bucket image, typed as object.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public interface IAmazonFileSystemUiService
    {
        object BucketSmallImage { get; }
    }
}
