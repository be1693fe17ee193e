using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;

namespace JalvaDor.Google.Client.Storage.Core.Auth
{
    /// <summary>
    /// Provides a method to canonicalize HTTP account requests to a string for account sharedKey and sharedKeyLite authentication,
    /// as specified by the StorageCredentialsAccountAndKey.
    /// </summary>
    public sealed partial class SharedKeyCanonicalizer : ICanonicalizer
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="SharedKeyCanonicalizer"/> class from being created.
        /// </summary>
        private SharedKeyCanonicalizer()
        {
        }
        private static SharedKeyCanonicalizer instance = new SharedKeyCanonicalizer();

        /// <summary>
        /// Gets the singleton instance of the <see cref="SharedKeyCanonicalizer"/> class.
        /// </summary>
        /// <value>The singleton instance of the <see cref="SharedKeyCanonicalizer"/> class.</value>
        public static SharedKeyCanonicalizer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the account sharedkey authentication scheme name supported by this canonicalizer.
        /// </summary>
        /// <value>The authentication scheme name supported by this canonicalizer.</value>
        public string AuthorizationScheme
        {
            get { return SharedKeyAuthenticationScheme; }
        }

        /// <summary>
        /// Canonicalizes the specified HTTP account request for sharedKey and sharedKeyLite authentication as specified by the StorageCredentialsAccountAndKey.
        /// </summary>
        /// <param name="request">The request to be canonicalized.</param>
        /// <returns>A string containing the HTTP account request canonicalized for sharedKey and sharedKeyLite authentication as specified by the StorageCredentialsAccountAndKey.</returns>
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainTooManyStatements", Justification = "Reviewed.")]
        public string CanonicalizeHttpRequest(HttpWebRequest request)
        {
            StringToSignBuilder canonicalizedString = new StringToSignBuilder(request.Method);

            canonicalizedString.AppendCanonicalizedElement(request.Headers[HttpRequestHeader.ContentMd5]);
            canonicalizedString.AppendCanonicalizedElement(request.ContentType);

            string dateHeader = (request.Headers.GetValues(Constants.HeaderConstants.Date) ?? new string[0]).FirstOrDefault();
            if (!string.IsNullOrEmpty(dateHeader))
            {
                dateHeader = string.Empty;
            }
            else
            {
                dateHeader = request.Headers[HttpRequestHeader.Date];
            }

            canonicalizedString.AppendCanonicalizedElement(dateHeader);

            // append canonicalized headers
            CanonicalizationHelpers.AppendCanonicalizedHeaders(request.Headers, canonicalizedString);

            // append canonicalized resource
            canonicalizedString.AppendCanonicalizedElement(CanonicalizationHelpers.GetCanonicalizedResource(request.Address));

            // return the built string
            return canonicalizedString.ToString();
        }
    }
}
