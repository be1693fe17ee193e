// Missing from the first commit: the error thrown where trying again cannot help (e.g. the user refused the OAuth2
// sign-in), named by GoogleOAuthService (013).
using System;

namespace JalvaDor.Google.Client.Storage.Shared
{
    public class NoRetryException : Exception
    {
        public NoRetryException(string message)
            : base(message)
        {
        }
    }
}
