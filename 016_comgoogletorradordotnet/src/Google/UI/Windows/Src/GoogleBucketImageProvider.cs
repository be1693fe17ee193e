/*
 * Exported image provider for buckets: the small image is the support bitmap and the large one the
 * connection bitmap, both from ResourceImages.
 */
using JalvaDor.Google.Contracts.UI;
using System.ComponentModel.Composition;

[Export(typeof(IGoogleFileSystemUIService))]
internal sealed class GoogleBucketImageProvider : IGoogleFileSystemUIService
{
	public GoogleBucketImageProvider()
	{
	}

	public object BucketSmallImage
	{
		get
		{
			return ResourceImages.GetSupportBitmap();
		}
	}

	public object BucketLargeImage
	{
		get
		{
			return ResourceImages.GetConnectionBitmap();
		}
	}
}
