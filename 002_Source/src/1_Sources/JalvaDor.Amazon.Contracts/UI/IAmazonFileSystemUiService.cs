/*
 * Supplies small and large bucket images, each typed as object for callers.
 */
namespace JalvaDor.Amazon.Contracts.UI
{
    public interface IAmazonFileSystemUiService
    {
        object BucketSmallImage { get; }

        object BucketLargeImage { get; }
    }
}
