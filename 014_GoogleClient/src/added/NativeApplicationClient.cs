// Missing from the first commit: the OAuth2 client of an installed application (Google's extension of DotNetOpenAuth's
// UserAgentClient), which GoogleOAuthService (013) drives: Google's authorization and token endpoints, and the
// out-of-band exchange of the code the user is shown for an authorization. DotNetOpenAuth here is a plain stand-in
// (stubs/DotNetOpenAuth): the exchange is refused, so OAuth2 connections do not sign in.
using System;
using DotNetOpenAuth.OAuth2;

namespace JalvaDor.Google.Client.Storage.Auth.OAuth
{
    public class NativeApplicationClient : UserAgentClient
    {
        public const string OutOfBandCallbackUrl = "urn:ietf:wg:oauth:2.0:oob";

        public static readonly AuthorizationServerDescription GoogleAuthenticationServer = new AuthorizationServerDescription
        {
            AuthorizationEndpoint = new Uri("https://accounts.google.com/o/oauth2/auth"),
            TokenEndpoint = new Uri("https://accounts.google.com/o/oauth2/token")
        };

        public NativeApplicationClient(AuthorizationServerDescription authorizationServer, string clientIdentifier, string clientSecret)
            : base(authorizationServer, clientIdentifier, clientSecret)
        {
        }

        public IAuthorizationState ProcessUserAuthorization(string authCode, IAuthorizationState authorizationState) =>
            ProcessUserAuthorization(new Uri(OutOfBandCallbackUrl + "?code=" + Uri.EscapeDataString(authCode)), authorizationState);
    }
}
