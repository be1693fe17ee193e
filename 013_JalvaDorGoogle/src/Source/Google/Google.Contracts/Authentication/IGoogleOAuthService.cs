/*
 * Declares a service that returns OAuth authorization state for a native application client, with
 * an option to force a fresh one.
 */
using JalvaDor.Google.Client.Storage.Auth.OAuth;
using DotNetOpenAuth.OAuth2;

namespace JalvaDor.Google.Contracts.Authentication
{
    public interface IGoogleOAuthService
    {
        IAuthorizationState GetAuthorization(NativeApplicationClient state, bool forceNew = false);
    }
}
