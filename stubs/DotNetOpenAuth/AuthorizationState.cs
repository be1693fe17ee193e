// A plain stand-in for DotNetOpenAuth's OAuth2 client (DotNetOpenAuth.OAuth2.AuthorizationState): it performs no real
// sign-in. An authorization state kept in memory; SaveChanges and Delete are the hooks a persistent state overrides.
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.OAuth2
{
    public class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(IEnumerable<string> scopes = null)
        {
            Scope = new HashSet<string>(scopes ?? new string[0], StringComparer.Ordinal);
        }

        public Uri Callback { get; set; }

        public HashSet<string> Scope { get; }

        public string RefreshToken { get; set; }

        public string AccessToken { get; set; }

        public virtual void SaveChanges()
        {
        }

        public virtual void Delete()
        {
        }
    }
}
