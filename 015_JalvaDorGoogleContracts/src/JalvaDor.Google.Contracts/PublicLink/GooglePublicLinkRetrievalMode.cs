/*
 * Ways to get a public link; Auto is first, so it is the default value 0.
 */
namespace JalvaDor.Google.Contracts.PublicLink
{
  public enum GooglePublicLinkRetrievalMode
  {
    Auto,

    PublicBucket,

    SignedUrl
  }
}
