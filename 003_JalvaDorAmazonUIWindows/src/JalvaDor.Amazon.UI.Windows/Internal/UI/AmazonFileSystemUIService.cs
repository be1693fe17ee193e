/*
 * Supplies the small and large bucket images from the shared image resources, calling the resource
 * getter again on each property read.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Contracts.Shell;

/// <summary>
/// An implementation of the <see cref="IAmazonFileSystemUIService"/>.
/// </summary>
[Export(typeof(IAmazonFileSystemUIService))]
internal sealed class AmazonFileSystemUIService : IAmazonFileSystemUIService
{
    public object BucketSmallImage => ImageResources.GetBitmap3();

    public object BucketLargeImage => ImageResources.GetBitmap2();
}
