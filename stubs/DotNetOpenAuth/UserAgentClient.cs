// A plain stand-in for DotNetOpenAuth's OAuth2 client (DotNetOpenAuth.OAuth2.UserAgentClient and
// AuthorizationServerDescription): it performs no real sign-in. It builds the address of the authorization page
// (response_type=code with the client ID, the callback and the scopes); exchanging a code or a refresh token for an
// access token is refused.
using System;
using System.Linq;

namespace DotNetOpenAuth.OAuth2
{
    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }

        public Uri TokenEndpoint { get; set; }
    }

    public class UserAgentClient
    {
        public UserAgentClient(AuthorizationServerDescription authorizationServer, string clientIdentifier = null, string clientSecret = null)
        {
            AuthorizationServer = authorizationServer;
            ClientIdentifier = clientIdentifier;
            ClientSecret = clientSecret;
        }

        public AuthorizationServerDescription AuthorizationServer { get; }

        public string ClientIdentifier { get; set; }

        public string ClientSecret { get; set; }

        public Uri RequestUserAuthorization(IAuthorizationState authorization)
        {
            string query = "response_type=code&client_id=" + Uri.EscapeDataString(ClientIdentifier ?? string.Empty) +
                "&redirect_uri=" + Uri.EscapeDataString(authorization.Callback?.AbsoluteUri ?? string.Empty) +
                "&scope=" + Uri.EscapeDataString(string.Join(" ", authorization.Scope.ToArray()));
            return new UriBuilder(AuthorizationServer.AuthorizationEndpoint) { Query = query }.Uri;
        }

        public IAuthorizationState ProcessUserAuthorization(Uri actualRedirectUrl, IAuthorizationState authorizationState) =>
            throw new NotSupportedException("OAuth2 sign-in is not available: DotNetOpenAuth is replaced by a plain stand-in.");

        public bool RefreshAuthorization(IAuthorizationState authorization, TimeSpan? skipIfUsefulLifeExceeds = null) =>
            throw new NotSupportedException("OAuth2 sign-in is not available: DotNetOpenAuth is replaced by a plain stand-in.");
    }
}
