// What the OAuth sign-in window is given and hands back (missing from the first commit): the page to open, the test
// that tells the page that ends the sign-in, and that page's title and content.
using System;

namespace JalvaDor.Google.Contracts.Authentication.UI
{
  public sealed class GoogleOAuthUserAuthorizationRequestParameters
  {
    public Uri RequestUri { get; set; }

    /// <summary>Given a page's title and content, whether it ends the sign-in.</summary>
    public Func<string, string, bool> DocumentMatcher { get; set; }

    public string DocumentTitle { get; set; }

    public string DocumentContent { get; set; }
  }
}
