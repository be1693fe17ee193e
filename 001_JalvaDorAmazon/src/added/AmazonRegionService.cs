// Missing from the first commit: the regions a bucket can be made in (IAmazonRegionService has no implementation).
// The provider's default service is Wasabi's (s3.{region}.wasabisys.com), so these are its regions.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Amazon.S3;
using JalvaDor.Amazon.Contracts.Region;

[Export(typeof(IAmazonRegionService))]
internal sealed class AmazonRegionService : IAmazonRegionService
{
	private static readonly AmazonRegionInfo[] regions =
	{
		new AmazonRegionInfo { Region = S3Region.USEast1, Locality = "us-east-1", Description = "US East 1 (N. Virginia)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("us-east-2"), Locality = "us-east-2", Description = "US East 2 (N. Virginia)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("us-central-1"), Locality = "us-central-1", Description = "US Central 1 (Texas)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("us-west-1"), Locality = "us-west-1", Description = "US West 1 (Oregon)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("ca-central-1"), Locality = "ca-central-1", Description = "CA Central 1 (Toronto)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("eu-central-1"), Locality = "eu-central-1", Description = "EU Central 1 (Amsterdam)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("eu-central-2"), Locality = "eu-central-2", Description = "EU Central 2 (Frankfurt)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("eu-west-1"), Locality = "eu-west-1", Description = "EU West 1 (London)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("eu-west-2"), Locality = "eu-west-2", Description = "EU West 2 (Paris)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("ap-northeast-1"), Locality = "ap-northeast-1", Description = "AP Northeast 1 (Tokyo)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("ap-northeast-2"), Locality = "ap-northeast-2", Description = "AP Northeast 2 (Osaka)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("ap-southeast-1"), Locality = "ap-southeast-1", Description = "AP Southeast 1 (Singapore)" },
		new AmazonRegionInfo { Region = S3Region.FindValue("ap-southeast-2"), Locality = "ap-southeast-2", Description = "AP Southeast 2 (Sydney)" },
	};

	public AmazonRegionInfo[] Regions => regions;

	/// <summary>Finds the region of a bucket location; an empty location is the first region (us-east-1).</summary>
	public AmazonRegionInfo GetRegionInfoFromLocality(string locality)
	{
		if (string.IsNullOrEmpty(locality))
			return regions[0];

		return regions.FirstOrDefault(r => r.Locality.Equals(locality, StringComparison.OrdinalIgnoreCase))
			?? new AmazonRegionInfo { Region = S3Region.FindValue(locality), Locality = locality, Description = locality };
	}
}
