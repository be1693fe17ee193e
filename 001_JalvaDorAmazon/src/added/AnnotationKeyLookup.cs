// 001's string table, lost to the obfuscator: keyed as the calls are, each text inferred from its call site.
// The node-ID formats are the plainest that the provider's ID parsers (ParseNodePath, ParseDirectoryFlags) accept:
//   object "s3-object:bucket/key", folder "s3-folder:bucket/dir", and after the prefix the version flags
//   "/DirVer" (not the latest / deleted), "/del_" (delete marker), "/DirMarker" (latest), "/ver'ID'", "/mod'TIME'".
using System.Collections.Generic;

internal static class AnnotationKeyLookup
{
    static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        // node IDs (AmazonFileSystemProvider)
        { -206514699, "s3-object:" },
        { -206514823, "s3-folder:" },
        { -206514866, "/DirVer" },
        { -206514849, "/del_" },
        { -206514695, "/DirMarker" },
        { -206515041, "{0}{1}/{2}" },
        { -206515031, "{0}{1}{2}/ver'{3}'/mod'{4:o}'{5}/{6}" },
        { -206514963, "{0}{1}{2}/ver'{3}'{4}" },
        { -206514798, "{0}{1}/ver'{2}'{3}/{4}" },

        // argument names (HttpStatusRetryPolicy)
        { -206519941, "retryPolicy" },

        // the bucket name's place holder in the public-read policy (AmazonBucketAccessService)
        { -206515805, "{BucketName}" },

        // the cloud type (AmazonCloudSupportProvider)
        { -206513116, "Amazon" },
        { -206513097, "Amazon S3" },
    };

    public static string bgn(int key) => Texts[key];
}
