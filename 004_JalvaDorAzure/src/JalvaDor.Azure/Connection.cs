/*
 * Reads, parses, formats and checks Azure storage connection settings kept as project properties.
 * GetConnectionData passes a project property to ParseConnectionData, which splits the raw string
 * with ParseConnectionString into a case-insensitive key/value dictionary and maps known keys onto
 * AzureConnectionData. MakeConnectionString goes the other way, joining parts with semicolons
 * through FormatConnectionStringPart. The remaining members are separate checks: a project
 * service-name test, CDN endpoint validation that returns a message or null, a one-request probe
 * that classifies a connection string, and a listing of the project blob provider's root.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;
using System.Linq;

[Export(typeof(IAzureConnectionService))]
sealed class AzureConnectionService : IAzureConnectionService, IConnectionService
{
    public AzureConnectionData GetConnectionData(IProject project)
    {
        // The CDN endpoint is a separate project property, layered over the parsed connection
        // data.
        var data = ParseConnectionData(project.GetProperty(StringLookup.GetString(988786515)));
        data.CdnEndpoint = project.GetProperty(StringLookup.GetString(988785085));

        // An empty CDN property becomes null, so callers only need a null check.
        if (String.IsNullOrEmpty(data.CdnEndpoint))
            data.CdnEndpoint = null;

        return data;
    }

    public AzureConnectionData ParseConnectionData(string connectionString)
    {
        var dictionary = ParseConnectionString(connectionString);
        var data = new AzureConnectionData();

        string value;

        // Either of two key/value pairs marks development storage, and values are compared
        // case-insensitively. The second key is the same one that otherwise fills BlobEndpoint, so
        // only its special value turns on development mode.
        if (dictionary.TryGetValue(StringLookup.GetString(988785067), out value) && value.Equals(StringLookup.GetString(988785103), StringComparison.OrdinalIgnoreCase)
            || dictionary.TryGetValue(StringLookup.GetString(988785140), out value) && value.Equals(StringLookup.GetString(988785121), StringComparison.OrdinalIgnoreCase))
        {
            data.IsDevelopmentStorage = true;
            // In development mode the account name and key come from the storage SDK's built-in
            // emulator account, not from the string; the key is exported and Base64-encoded.
            var account = CloudStorageAccount.DevelopmentStorageAccount;

            data.AccountName = account.Credentials.AccountName;
            data.AccountKey = Convert.ToBase64String(account.Credentials.ExportKey());
        }
        else
        {
            // Keys that are absent leave the matching fields at their defaults.
            if (dictionary.TryGetValue(StringLookup.GetString(988784691), out value))
                data.AccountName = value;

            if (dictionary.TryGetValue(StringLookup.GetString(988784673), out value))
                data.AccountKey = value;

            if (dictionary.TryGetValue(StringLookup.GetString(988784720), out value))
                data.UseSsl = value != null && value.Equals(StringLookup.GetString(988784753), StringComparison.InvariantCultureIgnoreCase);

            if (dictionary.TryGetValue(StringLookup.GetString(988785140), out value))
                data.BlobEndpoint = value;
        }

        return data;
    }

    /// <summary>
    /// Splits "key=value;key=value" text. For "A=x;B=y==", the first pair gives key A with value x.
    /// For the second pair only the first '=' after B separates the key, so its value is "y==",
    /// which lets Base64 keys keep their padding.
    /// </summary>
    static IDictionary<string, string> ParseConnectionString(string connectionString)
    {
        var dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        int i = 0;

        while (i < connectionString.Length)
        {
            //match keys
            int n = connectionString.IndexOf('=', i);

            // Text after the last ';' that has no '=' is treated as malformed and throws.
            if (n == -1)
                throw new Exception(StringLookup.GetString(988784741));

            string key = connectionString.Substring(i, n - i).Trim();

            // Keys compare case-insensitively, so "Name" and "name" in one string count as a
            // duplicate and throw.
            if (dictionary.ContainsKey(key))
                throw new Exception(String.Format(StringLookup.GetString(988784820), key));

            int end = connectionString.IndexOf(';', n);

            if (end == -1)
            {
                // The last pair, with no ';' after it, has its value trimmed. Earlier values are
                // kept untrimmed.
                dictionary.Add(key, connectionString.Substring(n + 1).Trim());
                return dictionary;
            }

            dictionary.Add(key, connectionString.Substring(n + 1, end - n - 1));

            // With a trailing ';' this moves i to the string length, so the loop ends and the
            // collected pairs are returned.
            i = end + 1;
        }

        if (dictionary.Count > 0)
            return dictionary;

        // Reached only when nothing was parsed, for example for an empty string.
        throw new Exception(StringLookup.GetString(988784863));
    }

    string FormatConnectionString(IDictionary<string, string> properties)
    {
        var sb = new StringBuilder();

        foreach (var item in properties)
        {
            FormatConnectionStringPart(sb, item.Key, item.Value);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Puts ';' only between parts, never before the first one.
    /// </summary>
    static void FormatConnectionStringPart(StringBuilder sb, string part)
    {
        if (sb.Length > 0)
            sb.Append(';');

        sb.Append(part);
    }

    static void FormatConnectionStringPart(StringBuilder sb, string propertyName, string propertyValue)
    {
        FormatConnectionStringPart(sb, propertyName + StringLookup.GetString(988784870) + propertyValue);
    }

    /// <summary>
    /// Development storage is written as a single fixed part. Otherwise protocol, account name and
    /// key are written in that order, followed by the blob endpoint only when it is set.
    /// </summary>
    public string MakeConnectionString(AzureConnectionData data)
    {
        var sb = new StringBuilder();

        if (data.IsDevelopmentStorage)
        {
            FormatConnectionStringPart(
                sb,
                StringLookup.GetString(988784878));
        }
        else
        {
            FormatConnectionStringPart(
                sb,
                String.Format(
                    StringLookup.GetString(988785421),
                    data.UseSsl ? StringLookup.GetString(988784753) : StringLookup.GetString(988785450)));

            FormatConnectionStringPart(
                sb,
                String.Format(
                    StringLookup.GetString(988785503),
                    data.AccountName));

            FormatConnectionStringPart(
                sb,
                String.Format(
                    StringLookup.GetString(988785481),
                    data.AccountKey));

            if (!String.IsNullOrEmpty(data.BlobEndpoint))
            {
                FormatConnectionStringPart(
                    sb,
                    String.Format(
                        StringLookup.GetString(988785508),
                        data.BlobEndpoint));
            }
        }

        return sb.ToString();
    }

    public AzureConnectionData GetDevelopmentAccountData()
    {
        // Builds development data by parsing a fixed connection string, so it takes the same
        // development branch as parsed input.
        return ParseConnectionData(StringLookup.GetString(988784878));
    }

    public bool IsProjectValid(IProject project)
    {
        string serviceName = project.GetProperty(StringLookup.GetString(988785565));
        // Compares a project property case-insensitively with a fixed service name; a missing
        // property compares as not equal.
        return StringLookup.GetString(988785547).Equals(serviceName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns null when the endpoint is empty or passes every check, and a message for the first
    /// failed check. A value without a certain substring gets a fixed prefix before parsing. It
    /// must then parse as an absolute URI with one of two schemes, one exact path and no query.
    /// </summary>
    public string ValidateCdnEndpoint(string cdnEndpoint)
    {
        if (!String.IsNullOrEmpty(cdnEndpoint))
        {
            if (!cdnEndpoint.Contains(StringLookup.GetString(988786345)))
            {
                cdnEndpoint = StringLookup.GetString(988786399) + cdnEndpoint;
            }

            try
            {
                var uri = new Uri(cdnEndpoint, UriKind.Absolute);

                if (uri.Scheme != StringLookup.GetString(988785450) && uri.Scheme != StringLookup.GetString(988784753))
                    return StringLookup.GetString(988785616);

                if (uri.AbsolutePath != StringLookup.GetString(988785764))
                    return StringLookup.GetString(988785641);

                if (uri.Query != String.Empty)
                    return StringLookup.GetString(988785184);
            }
            catch
            {
                // Any parse failure, such as a relative or malformed URI, maps to one general
                // message instead of throwing.
                return StringLookup.GetString(988785263);
            }
        }

        return null;
    }

    /// <summary>
    /// Asks for at most one table with retries turned off. It returns false when the table request
    /// works, true when the service answers HTTP 501, and null for any other failure, including a
    /// string that does not parse.
    /// </summary>
    public async Task<bool?> IsBlobStorageConnection(string connectionString)
    {
        try
        {
            var account = CloudStorageAccount.Parse(connectionString);
            var client = account.CreateCloudTableClient();
            client.DefaultRequestOptions.RetryPolicy = new NoRetry();

            await client.ListTablesSegmentedAsync(
                null, 1, null, null, null).ConfigureAwait(false);

            return false;
        }
        catch (StorageException e)
        {
            return e.RequestInformation?.HttpStatusCode == 501 ? (bool?)true : null;
        }
        catch
        {
            return null;
        }
    }

    public void Test(IProject project)
    {
        // Lists the root of the project's blob provider and takes at most the first child, so that
        // a bad connection can surface as an exception to the caller.
        var provider = (IFileSystemProvider)m_AzureFileSystemService.Value.GetBlobsProvider(project);

        provider.GetChildNodes(provider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default,
            FileSystemNodeProperties.Name).FirstOrDefault();
    }

    [Import]
    Lazy<IAzureFileSystemService> m_AzureFileSystemService = null;
}
