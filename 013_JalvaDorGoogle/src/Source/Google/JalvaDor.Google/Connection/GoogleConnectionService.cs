/*
 * Reads and writes a project's Google connection settings, stored as a "key=value;key=value"
 * string, and maps them to and from GoogleConnectionData. GetConnectionData and
 * GetActualConnectionStringFromUniversal parse the string with ParseConnectionString.
 * MakeConnectionString and ConstructConnectionString build it back through the AppendString
 * overloads. IsProjectValid checks a project's type property. Test uses the imported file system
 * service to list the storage root, so a bad connection shows up as an exception.
 */
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

#region Type: GoogleConnectionService

[Export(typeof(IGoogleConnectionService))]
internal sealed class GoogleConnectionService : IGoogleConnectionService
{
    #region Constructors

    public GoogleConnectionService()
    {
    }

    #endregion

    #region IGoogleConnectionService Members

    /// <summary>
    /// Keys missing from the string leave the matching GoogleConnectionData members at their
    /// defaults.
    /// </summary>
    public GoogleConnectionData GetConnectionData(IProject project)
    {
        IDictionary<string, string> properties = ParseConnectionString(project.GetProperty(GoogleProjectProperty.Connection));

        var data = new GoogleConnectionData();

        string value;
        if (properties.TryGetValue("project_id", out value))
            data.ProjectID = value;

        // If "authentication" is missing or is not a GoogleAuthenticationType name, AccessKeys is
        // used. The name match ignores case.
        GoogleAuthenticationType authType = GoogleAuthenticationType.AccessKeys;
        GoogleAuthenticationType authTypeParsed;
        if (properties.TryGetValue("authentication", out value) && Enum.TryParse<GoogleAuthenticationType>(value, true, out authTypeParsed))
            authType = authTypeParsed;
        data.Authentication = authType;

        if (properties.TryGetValue("access_key", out value))
            data.AccessKey = value;
        if (properties.TryGetValue("secret_key", out value))
            data.SecretKey = value;
        if (properties.TryGetValue("client_id", out value))
            data.ClientID = value;
        if (properties.TryGetValue("client_secret", out value))
            data.ClientSecret = value;
        if (properties.TryGetValue("use_ssl", out value))
            data.UseSsl = value != null && value.Equals("true", StringComparison.InvariantCultureIgnoreCase);
        if (properties.TryGetValue("endpoint", out value))
            data.Endpoint = value;

        return data;
    }

    /// <summary>
    /// Keys are matched without regard to case, so "Project_ID" and "project_id" count as the same
    /// key. A value may contain '=' but not ';', because the value ends at the first ';' after the
    /// '='. Example: "project_id=p1;use_ssl=true" yields the key "project_id" with "p1", and then
    /// the key "use_ssl" with "true".
    /// </summary>
    private static IDictionary<string, string> ParseConnectionString(string connectionString)
    {
        IDictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        int offset = 0;
        while (offset < connectionString.Length)
        {
            // A segment with no '=' makes the whole string invalid.
            int keyIndex = connectionString.IndexOf('=', offset);
            if (keyIndex == -1)
            {
                throw new Exception(Resources.ConnectionStringFormatIsInvalid);
            }

            string key = connectionString.Substring(offset, keyIndex - offset).Trim();
            // A repeated key, in any letter case, is rejected rather than overwritten.
            if (result.ContainsKey(key))
            {
                throw new Exception(String.Format(Resources.ConnectionStringFormatIsInvalidKeyRepeatedFormat, key));
            }

            int valueIndex = connectionString.IndexOf(';', keyIndex);
            // This is the last segment, with no trailing ';', so its value runs to the end of the
            // string and parsing stops here.
            if (valueIndex == -1)
            {
                result.Add(key, connectionString.Substring(keyIndex + "=".Length).Trim());
                return result;
            }

            result.Add(key, connectionString.Substring(keyIndex + "=".Length, valueIndex - keyIndex - "=".Length));
            offset = valueIndex + ";".Length;
        }

        // Only an empty string, or one that ends in ';', gets here. The loop ends without seeing a
        // final segment, so it is rejected.
        throw new Exception(Resources.ConnectionStringFormatIsInvalid);
    }

    /// <summary>
    /// Puts ';' between entries but not before the first one.
    /// </summary>
    private static void AppendString(StringBuilder builder, string value)
    {
        if (builder.Length == 0)
            builder.Append(value);
        else
            builder.AppendFormat(";{0}", value);
    }

    private static void AppendString(StringBuilder builder, string name, string value)
    {
        AppendString(builder, name + "=" + value);
    }

    /// <summary>
    /// Writes every key except endpoint, even when its value is null, in which case it is written
    /// as "key=". Endpoint is written only when it is non-empty. The output can be parsed back by
    /// GetConnectionData.
    /// </summary>
    public string MakeConnectionString(GoogleConnectionData data)
    {
        var builder = new StringBuilder();

        AppendString(builder, string.Format("project_id={0}", data.ProjectID));
        AppendString(builder, string.Format("authentication={0}", data.Authentication));

        AppendString(builder, string.Format("access_key={0}", data.AccessKey));
        AppendString(builder, string.Format("secret_key={0}", data.SecretKey));

        AppendString(builder, string.Format("client_id={0}", data.ClientID));
        AppendString(builder, string.Format("client_secret={0}", data.ClientSecret));

        AppendString(builder, string.Format("use_ssl={0}", data.UseSsl ? "true" : "false"));
        if (!string.IsNullOrEmpty(data.Endpoint))
            AppendString(builder, string.Format("endpoint={0}", data.Endpoint));

        return builder.ToString();
    }

    public bool IsProjectValid(IProject project)
    {
        string propertyValue = project.GetProperty(GoogleProjectProperty.Type);

        return GoogleProviderDescriptor.ProviderType.Equals(propertyValue, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// When downgrade is false, the string is returned unchanged and is never parsed. When it is
    /// true, the string must parse, or ParseConnectionString throws.
    /// </summary>
    public string GetActualConnectionStringFromUniversal(string connectionString, bool downgrade)
    {
        string resultConnectionString = connectionString;

        if (downgrade)
        {
            var connectionOptions = ParseConnectionString(connectionString);

            string accessKey = null;
            // A non-empty access_key keeps the access key pair and drops the client ID pair.
            // Otherwise the key pair is dropped, so only client_id and client_secret can survive.
            if (
                connectionOptions.TryGetValue("access_key",
                    out accessKey) && (accessKey?.Any() ?? false))
            {
                connectionOptions.Remove("client_id");
                connectionOptions.Remove("client_secret");
            }
            else
            {
                connectionOptions.Remove("access_key");
                connectionOptions.Remove("secret_key");
            }

            connectionOptions.Remove("authentication");

            // Keys are copied with ToArray before removal, because the dictionary cannot change
            // while its keys are being enumerated.
            foreach (var key in connectionOptions.Keys.Where(v => !GoogleConnectionDataServiceOptions.WellKnownOptions.Contains(v)).ToArray())
            {
                connectionOptions.Remove(key);
            }

            resultConnectionString = this.ConstructConnectionString(connectionOptions);
        }

        return resultConnectionString;
    }

    private string ConstructConnectionString(IDictionary<string, string> connectionOptions)
    {
        var builder = new StringBuilder();
        foreach (var item in connectionOptions)
        {
            AppendString(builder, item.Key, item.Value);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Asks for at most the first child of the root node. The result is ignored; the call only
    /// forces a round trip with the stored connection.
    /// </summary>
    public void Test(IProject project)
    {
        try
        {
            IFileSystemProvider fileSystemProvider = this._googleFileSystemService.Value.GetProvider(project);

            fileSystemProvider.GetChildNodes(fileSystemProvider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default,
                FileSystemNodeProperties.Default).FirstOrDefault();
        }
        catch (StorageException ex)
        {
            // The StorageException goes to WrapExtendedErrorInformationIfStatusCode with status
            // 403, and whatever that returns is thrown.
            throw ex.WrapExtendedErrorInformationIfStatusCode(403);
        }
    }

    #endregion

    #region Instance Fields

    /// <summary>
    /// Lazy, so the file system service is only resolved when Test first runs.
    /// </summary>
    [Import]
    private Lazy<IGoogleFileSystemService> _googleFileSystemService;

    #endregion
}

#endregion
