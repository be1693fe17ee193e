// Missing from the first commit: the name of the object in which AmazonBucketSettingsService keeps a bucket's
// default storage class and encryption (its text was lost; a plain name that marks it as the program's own).
internal static class Constants
{
	public const string BucketSettingsFile = ".jalvador-bucket-settings.xml";
}
