namespace JalvaDor.Amazon.Contracts.FileSystem
{
    public enum AmazonBucketVersioningStatus
    {
        // ReSharper disable InconsistentNaming
        Off,
        Enabled,
        Suspended
        // ReSharper restore InconsistentNaming
    }
}
