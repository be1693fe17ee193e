/*
 * Lists the ways a public link can be retrieved.
 */
namespace JalvaDor.Amazon.Contracts.PublicLink
{
    public enum AmazonPublicLinkRetreivalMode
    {
        Auto,
        PublicBucket,
        PreSignedUrl
    }
}
