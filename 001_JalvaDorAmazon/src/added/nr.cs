// A string of 001 lost to the obfuscator, read as nr.cfl(): the bucket policy that makes a bucket's objects
// readable by anyone (AmazonBucketAccessService puts it, and compares a bucket's policy with it), with the bucket
// name's place holder of AnnotationKeyLookup (-206515805).
internal static class nr
{
	public static string cfl() =>
		"{\"Version\":\"2012-10-17\",\"Statement\":[{\"Sid\":\"PublicReadGetObject\",\"Effect\":\"Allow\",\"Principal\":\"*\",\"Action\":\"s3:GetObject\",\"Resource\":\"arn:aws:s3:::{BucketName}/*\"}]}";
}
