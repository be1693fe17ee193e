// A plain stand-in for DotNetOpenAuth's OAuth2 client (DotNetOpenAuth.OAuth2.IAuthorizationState): it performs no real
// sign-in. The state of one authorization: where the code goes back to, the scopes asked for, the refresh and access tokens.
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        Uri Callback { get; set; }

        HashSet<string> Scope { get; }

        string RefreshToken { get; set; }

        string AccessToken { get; set; }

        void SaveChanges();

        void Delete();
    }
}
