// Credentials, the "GOOG1" canonicalization helpers, the signed-URL signer and the ACL model of the client
// (missing from the first commit).
namespace JalvaDor.Google.Client.Storage.Auth
{
    using System;

    /// <summary>HMAC interoperability keys, or an OAuth 2.0 access token source.</summary>
    public sealed class StorageCredentials
    {
        public StorageCredentials(string accessKey, string secretKey)
        {
            this.AccessKey = accessKey;
            this.SecretKey = secretKey;
        }

        public StorageCredentials(Func<string> accessTokenProvider)
        {
            this.AccessTokenProvider = accessTokenProvider;
        }

        public string AccessKey { get; private set; }

        public string SecretKey { get; private set; }

        public Func<string> AccessTokenProvider { get; private set; }

        internal bool IsSharedKey()
        {
            return this.AccessKey != null && this.SecretKey != null;
        }
    }
}

namespace JalvaDor.Google.Client.Storage.Core.Auth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;

    public interface ICanonicalizer
    {
        string AuthorizationScheme { get; }

        string CanonicalizeHttpRequest(HttpWebRequest request);
    }

    public sealed partial class SharedKeyCanonicalizer
    {
        const string SharedKeyAuthenticationScheme = "GOOG1";
    }

    /// <summary>The string to sign: elements joined by new lines.</summary>
    sealed class StringToSignBuilder
    {
        readonly StringBuilder builder;

        public StringToSignBuilder(string method)
        {
            this.builder = new StringBuilder(method);
        }

        public void AppendCanonicalizedElement(string element)
        {
            this.builder.Append('\n').Append(element);
        }

        public void AppendHeader(string line)
        {
            this.builder.Append('\n').Append(line);
        }

        public override string ToString()
        {
            return this.builder.ToString();
        }
    }

    static class CanonicalizationHelpers
    {
        static readonly string[] SubResources = { "acl", "cors", "defaultObjectAcl", "location", "logging", "storageClass" };

        /// <summary>The x-goog-* headers, lower-cased, sorted, one "name:value" each.</summary>
        public static void AppendCanonicalizedHeaders(WebHeaderCollection headers, StringToSignBuilder builder)
        {
            var lines = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string name in headers.AllKeys)
            {
                string lower = name.ToLowerInvariant();
                if (lower.StartsWith(Constants.HeaderConstants.PrefixForStorageHeader, StringComparison.Ordinal))
                {
                    lines[lower] = string.Join(",", headers.GetValues(name).Select(v => v.Trim()));
                }
            }
            foreach (KeyValuePair<string, string> line in lines)
            {
                builder.AppendHeader(line.Key + ":" + line.Value);
            }
        }

        /// <summary>The path (/bucket/object) and the sub-resource the request addresses.</summary>
        public static string GetCanonicalizedResource(Uri address)
        {
            var resource = new StringBuilder(address.AbsolutePath);
            string query = address.Query.TrimStart('?');
            if (query.Length > 0)
            {
                foreach (string parameter in query.Split('&'))
                {
                    string name = parameter.Split('=')[0];
                    if (SubResources.Contains(name))
                    {
                        resource.Append('?').Append(parameter);
                        break;
                    }
                }
            }
            return resource.ToString();
        }
    }
}

namespace JalvaDor.Google.Client.Storage
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using JalvaDor.Google.Client.Storage.Auth;
    using JalvaDor.Google.Client.Storage.Data;

    /// <summary>Signed URLs (V2, HMAC keys): GoogleAccessId, Expires and Signature.</summary>
    static class SharedAccessSigner
    {
        public static string GetSharedAccessSignature(string resourceType, SharedAccessObjectPolicy policy, string resourceName, StorageCredentials credentials, string contentMd5, string contentType)
        {
            if (credentials == null || !credentials.IsSharedKey())
            {
                throw new InvalidOperationException("Signed URLs need HMAC keys.");
            }
            string verb = (policy.Permissions & SharedAccessObjectPermissions.Delete) != 0 ? "DELETE"
                : (policy.Permissions & SharedAccessObjectPermissions.Write) != 0 ? "PUT" : "GET";
            DateTimeOffset expiry = policy.SharedAccessExpiryTime ?? DateTimeOffset.UtcNow.AddHours(1);
            string expires = expiry.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            string stringToSign = verb + "\n" + contentMd5 + "\n" + contentType + "\n" + expires + "\n" + resourceName;
            string signature;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(credentials.SecretKey)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
            return "?GoogleAccessId=" + Uri.EscapeDataString(credentials.AccessKey) +
                "&Expires=" + expires +
                "&Signature=" + Uri.EscapeDataString(signature);
        }
    }
}

namespace JalvaDor.Google.Client.Storage.AccessControl
{
    public enum AclPermission
    {
        Read,
        Write,
        FullControl,
    }

    public enum AclScopeType
    {
        UserById,
        UserByEmail,
        GroupById,
        GroupByEmail,
        GroupByDomain,
        AllUsers,
        AllAuthenticatedUsers,
    }

    public sealed class AclScope
    {
        public AclScopeType Type { get; set; }

        /// <summary>The ID, e-mail address or domain, as the type says.</summary>
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public sealed class AclEntry
    {
        public AclEntry()
        {
            this.Scope = new AclScope();
        }

        public AclPermission Permission { get; set; }

        public AclScope Scope { get; private set; }
    }

    /// <summary>An AccessControlList of a bucket or an object.</summary>
    public sealed class Acl
    {
        public string OwnerId { get; set; }

        public AclEntry[] Entries { get; set; }
    }
}
