/*
 * Signs HTTP requests for shared-key credentials: HMAC-SHA1 over the canonicalizer's string for
 * the request, keyed with the UTF-8 secret key, Base64-encoded and added as a header together with
 * the scheme and access key.
 */
using System;
using System.Net;
using System.Globalization;
using System.Text;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Core.Auth;
using JalvaDor.Google.Client.Storage.Auth;
using System.Security.Cryptography;

sealed class SharedKeyAuthenticator : IAuthenticationHandler
{
	ICanonicalizer canonicalizer;
	StorageCredentials credentials;

	public SharedKeyAuthenticator(ICanonicalizer canonicalizer, StorageCredentials credentials)
	{
		this.canonicalizer = canonicalizer;
		this.credentials = credentials;
	}

	public void SignRequest(HttpWebRequest request, OperationContext context)
	{
		// Stamped first so the canonical string sees the final Date; other credentials get only
		// this stamp.
		request.Date = DateTime.UtcNow;

		if (credentials.IsSharedKey())
		{
			string canonicalString = canonicalizer.CanonicalizeHttpRequest(request);
			string signature = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes(credentials.SecretKey)).ComputeHash(Encoding.UTF8.GetBytes(canonicalString)));
			request.Headers.Add(ResourceStrings.hm(456129956), string.Format(CultureInfo.InvariantCulture, ResourceStrings.hm(456130000), new object[] { canonicalizer.AuthorizationScheme, credentials.AccessKey, signature }));
		}
	}
}
