/*
 * Obtains a Google OAuth 2.0 authorization state for a native application client, trying cheaper
 * sources first. GetAuthorization first looks in a process-wide memory cache keyed by client
 * identifier and secret. It then tries persistent refresh-token storage, refreshing with the
 * stored token. Only when both fail does it show an authorization dialog through the imported UI
 * service and read the code from the dialog's final page title. One static lock serializes every
 * call, dialog included, and after an interactive attempt the refresh token is saved to or removed
 * from storage.
 */
using JalvaDor.Google.Contracts.Authentication;
using JalvaDor.Google.Contracts.Authentication.UI;
using DotNetOpenAuth.OAuth2;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Auth.OAuth;
using JalvaDor.Google.Client.Storage.Shared;
using System;
using System.ComponentModel.Composition;
using System.Collections.Specialized;
using System.Net;
using System.Runtime.Caching;
using System.Web;
using JalvaDor.Google.Properties;

namespace JalvaDor.Google.Authentication
{
    [Export(typeof(IGoogleOAuthService))]
    public class GoogleOAuthService : IGoogleOAuthService
    {
        [Import]
        private IGoogleOAuthRefreshTokenStorage _refreshTokenStorage;

        [Import]
        private Lazy<IGoogleOAuthUserAuthorizationRequestUIService> _googleOAuthUserAuthorizationRequestUIService;

        private static readonly object _getAuthorizationLock = new Object();

        static GoogleOAuthService()
        {
            var cacheSettings = new NameValueCollection();
            cacheSettings["physicalMemoryLimitPercentage"] = "25";
            // Shared by all instances. The cache may trim entries once physical memory use passes
            // 25 percent, after which the next call builds a fresh state.
            CacheTokens = new MemoryCache("CacheTokens", cacheSettings);
        }

        public IAuthorizationState GetAuthorization(NativeApplicationClient client, bool forceNew = false)
        {
            #region Sanity Checks

            if (client == null)
                throw new ArgumentNullException("client");

            #endregion

            lock (_getAuthorizationLock)
            {
                IAuthorizationState state = this.GetCachedState(client.ClientIdentifier, client.ClientSecret, forceNew);

                // A cached state that already holds a refresh token is returned as is, with no
                // storage lookup or network call.
                if (!String.IsNullOrEmpty(state.RefreshToken))
                    return state;

                // With forceNew the stored token is ignored, so the user is asked again.
                state.RefreshToken = (forceNew ? null : this._refreshTokenStorage.GetToken(client.ClientIdentifier, client.ClientSecret));
                if (!String.IsNullOrEmpty(state.RefreshToken))
                {
                    try
                    {
                        // Any failure of the refresh clears the token and falls through to the
                        // interactive flow below.
                        client.RefreshAuthorization(state);

                        return state;
                    }
                    catch
                    {
                        state.RefreshToken = null;
                    }
                }

                try
                {
                    Uri googleAuthRequestUri = client.RequestUserAuthorization(state);

                    // DocumentMatcher gets the two-argument overload, which reports whether a
                    // title carries a code.
                    GoogleOAuthUserAuthorizationRequestParameters parameters = new GoogleOAuthUserAuthorizationRequestParameters
                    {
                        RequestUri = googleAuthRequestUri,
                        DocumentMatcher = CheckDialogCallback
                    };

                    this._googleOAuthUserAuthorizationRequestUIService.Value.ShowRequestAuthorizationUI(parameters);

                    // The title and content are read from parameters after the UI call returns.
                    // The title is parsed again here to get the code itself.
                    string code = CheckDialogCallback(parameters.DocumentTitle);
                    if (code == null)
                    {
                        string message = CheckDialogError(parameters.DocumentTitle, parameters.DocumentContent);
                        if (message != null)
                        {
                            throw new NoRetryException(message);
                        }
                        throw new NoRetryException(Resources.GoogleOAuth_ProcessUserAuthorization_CannotReetrieveCode);
                    }

                    state = client.ProcessUserAuthorization(code, state);
                }
                catch (Exception ex)
                {
                    // A WebException nested inside another exception is rethrown on its own, so
                    // callers see the network error directly.
                    if (ex.InnerException is WebException)
                        throw ex.InnerException;
                    throw;
                }
                finally
                {
                    // Runs even when authorization failed, so a failed attempt removes any stored
                    // token. Storage errors are swallowed so they do not replace the result or the
                    // original exception.
                    try
                    {
                        if (!String.IsNullOrEmpty(state.RefreshToken))
                            this._refreshTokenStorage.StoreToken(client.ClientIdentifier, client.ClientSecret, state.RefreshToken);
                        else
                            this._refreshTokenStorage.RemoveToken(client.ClientIdentifier, client.ClientSecret);
                    }
                    catch
                    {
                    }
                }

                return state;
            }
        }

        private static readonly object _getCacheStateLock = new Object();
        private static readonly MemoryCache CacheTokens;

        /// <summary>
        /// Returns the cached state for this identifier and secret pair, creating and caching an
        /// empty one on a miss. Returns null when the identifier is empty.
        /// </summary>
        private PersistentAuthorizationState GetCachedState(string clientIdentifier, string clientSecret, bool forceNew)
        {
            lock (_getCacheStateLock)
            {
                if (String.IsNullOrEmpty(clientIdentifier))
                {
                    return null;
                }

                var key = "GetCachedState-" + clientIdentifier + "|" + clientSecret;

                bool exists = false;

                var state = (PersistentAuthorizationState)CacheTokens.Get(key);
                if (state == null)
                {
                    state = new PersistentAuthorizationState(null);

                    CacheTokens[key] = state;
                    exists = true;
                }

                // A freshly created state, or any state when forceNew is set, is reset to no
                // refresh token, the out-of-band redirect URI and the storage client's scopes.
                if (exists || forceNew)
                {
                    state.RefreshToken = null;
                    state.Callback = new Uri("urn:ietf:wg:oauth:2.0:oob");

                    foreach (var scope in GoogleStorageClient.OAuthScopes)
                    {
                        state.Scope.Add(scope);
                    }
                }

                return state;
            }
        }

        private static bool CheckDialogCallback(string title, string content)
        {
            return CheckDialogCallback(title) != null;
        }

        /// <summary>
        /// Returns the text after '=' only when the title holds exactly one '='. For "Success
        /// code=xyz" this gives "xyz", while a title with no '=' or with two gives null.
        /// </summary>
        private static string CheckDialogCallback(string title)
        {
            if (String.IsNullOrEmpty(title))
                return null;

            string[] sections = title.Split('=');
            if (sections != null && sections.Length == 2)
                return sections[1];

            return null;
        }

        /// <summary>
        /// Recognises two known error words in the page content, and otherwise pulls the "#text"
        /// value that follows a "message" key.
        /// </summary>
        private static string CheckDialogError(string title, string content)
        {
            if (String.IsNullOrEmpty(content))
                return null;
            
            if (content.Contains("access_denied"))
                return Resources.GoogleOAuth_CheckDialogError_PermissionIsNotGranted;
            if (content.Contains("request_invalid"))
                return Resources.GoogleOAuth_CheckDialogError_RequestIsInvalid;

            int messageIndex = content.IndexOf("\"message\"");
            if (messageIndex < 0)
                return null;

            int textIndex = content.IndexOf("\"#text\":\"", messageIndex);
            if (textIndex < 0)
                return null;

            // Skips the 9 characters of the "#text":" marker. For content containing
            // "message":{"#text":"Denied"} the result is Denied, and an empty value gives null.
            textIndex += 9;
            int textEndIndex = content.IndexOf("\"", textIndex);
            if (textEndIndex < 0 || textEndIndex == textIndex)
                return null;

            return content.Substring(textIndex, textEndIndex - textIndex);
        }
    }
}
