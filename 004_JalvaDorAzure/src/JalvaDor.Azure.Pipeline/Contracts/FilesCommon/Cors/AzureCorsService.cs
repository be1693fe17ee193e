/*
 * Reads and writes CORS settings for a project's storage account. Each call chooses the file
 * shares provider when the service name equals StringLookup.GetString(988786369), and the blobs
 * provider otherwise. Reading turns the storage CORS rules into a flat list with one entry per
 * origin. Writing has the grouping service merge those entries into rules and replaces the
 * account's CORS rules. Every storage call runs between AquireClient and RevokeClient on the same
 * provider.
 */
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Projects;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.File.Protocol;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

[Export(typeof(IAzureCorsService))]
sealed class AzureCorsService : IAzureCorsService
{
    /// <summary>
    /// RevokeClient sits in finally, so the client is handed back even when the request throws or
    /// is cancelled.
    /// </summary>
    async Task<CorsProperties> GetServicePropertiesAsync(IProject project, string serviceName, CancellationToken cancellationToken)
    {
        if (serviceName == StringLookup.GetString(988786369))
        {
            var fileSystemProvider = FileSystemService.Value.GetSharesProvider(project);
            var client = fileSystemProvider.AquireClient();
            try
            {
                FileServiceProperties properties;
                properties = await client.GetServicePropertiesAsync(cancellationToken).ConfigureAwait(false);
                return properties.Cors;
            }
            finally
            {
                fileSystemProvider.RevokeClient(client);
            }

        }

        {
            // Any service name other than the shares one falls through to this blobs block.
            var fileSystemProvider = FileSystemService.Value.GetBlobsProvider(project);
            var client = fileSystemProvider.AquireClient();
            try
            {
                ServiceProperties properties;
                properties = await client.GetServicePropertiesAsync(cancellationToken).ConfigureAwait(false);
                return properties.Cors;
            }
            finally
            {
                fileSystemProvider.RevokeClient(client);
            }
        }
    }

    /// <summary>
    /// One CorsEntry is made per allowed origin, and each entry carries its rule's converted
    /// methods. For example, a rule with origins A and B and methods Get|Put gives two entries,
    /// both Get|Put. No rules gives an empty Entries list.
    /// </summary>
    public async Task<CorsConfiguration> GetCorsAsync(IProject project, string serviceName, CancellationToken cancellationToken = default(CancellationToken))
    {
        var fileOperationProperties = await GetServicePropertiesAsync(project, serviceName, cancellationToken).ConfigureAwait(false);

        var entries = new List<CorsEntry>();
        foreach(var rule in fileOperationProperties.CorsRules)
        {
            var methods = ConvertMethods(rule.AllowedMethods);
            entries.AddRange(rule.AllowedOrigins.Select(c => new CorsEntry() { Value = c, Methods = methods }));
        }

        var configuration = new CorsConfiguration()
        {
            Entries = entries.ToList()
        };

        return configuration;
    }

    /// <summary>
    /// The full service properties are fetched and only their CORS rules are replaced before the
    /// write. Other settings go back unchanged from the values just read.
    /// </summary>
    async Task SetServicePropertiesAsync(IProject project, string serviceName, IEnumerable<CorsRule> corsRules, CancellationToken cancellationToken)
    {
        if (serviceName == StringLookup.GetString(988786369))
        {
            var fileSystemProvider = FileSystemService.Value.GetSharesProvider(project);
            var client = fileSystemProvider.AquireClient();
            try
            {
                var cfsProperties = await client.GetServicePropertiesAsync(cancellationToken).ConfigureAwait(false);
                UpdateCorsRules(cfsProperties.Cors, corsRules);
                await client.SetServicePropertiesAsync(cfsProperties, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                fileSystemProvider.RevokeClient(client);
            }

            return;
        }

        {
            var fileSystemProvider = FileSystemService.Value.GetBlobsProvider(project);
            var client = fileSystemProvider.AquireClient();
            try
            {
                var sProperties = await client.GetServicePropertiesAsync(cancellationToken).ConfigureAwait(false);
                UpdateCorsRules(sProperties.Cors, corsRules);
                await client.SetServicePropertiesAsync(sProperties, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                fileSystemProvider.RevokeClient(client);
            }
        }

    }

    /// <summary>
    /// Clear runs before the loop, so the stored rules end up exactly equal to corsRules. The lazy
    /// sequence from SetCorsAsync is enumerated here.
    /// </summary>
    void UpdateCorsRules(CorsProperties properties, IEnumerable<CorsRule> corsRules)
    {
        properties.CorsRules.Clear();
        foreach(var rule in corsRules)
        {
            properties.CorsRules.Add(rule);
        }
    }

    /// <summary>
    /// Only the five flags tested are carried over, and any other bit in the input is dropped. For
    /// example, Get|Delete maps to Get|Delete. Convert uses this overload to build the rules that
    /// are written.
    /// </summary>
    CorsHttpMethods ConvertMethods(CorsMethods methods)
    {
        CorsHttpMethods cors = default(CorsHttpMethods);

        if ((methods & CorsMethods.Get) == CorsMethods.Get)
        {
            cors |= CorsHttpMethods.Get;
        }
        if ((methods & CorsMethods.Head) == CorsMethods.Head )
        {
            cors |= CorsHttpMethods.Head;
        }
        if ((methods & CorsMethods.Post) == CorsMethods.Post)
        {
            cors |= CorsHttpMethods.Post;
        }
        if ((methods & CorsMethods.Put) == CorsMethods.Put)
        {
            cors |= CorsHttpMethods.Put;
        }
        if ((methods & CorsMethods.Delete) == CorsMethods.Delete)
        {
            cors |= CorsHttpMethods.Delete;
        }

        return cors;
    }

    /// <summary>
    /// GetCorsAsync uses this reverse mapping when reading rules. It covers the same five flags, so
    /// other methods on a stored rule are lost on read.
    /// </summary>
    CorsMethods ConvertMethods(CorsHttpMethods methods)
    {
        CorsMethods cors = default(CorsMethods);

        if ((methods & CorsHttpMethods.Get) == CorsHttpMethods.Get)
        {
            cors |= CorsMethods.Get;
        }
        if ((methods & CorsHttpMethods.Head) == CorsHttpMethods.Head)
        {
            cors |= CorsMethods.Head;
        }
        if ((methods & CorsHttpMethods.Post) == CorsHttpMethods.Post)
        {
            cors |= CorsMethods.Post;
        }
        if ((methods & CorsHttpMethods.Put) == CorsHttpMethods.Put)
        {
            cors |= CorsMethods.Put;
        }
        if ((methods & CorsHttpMethods.Delete) == CorsHttpMethods.Delete)
        {
            cors |= CorsMethods.Delete;
        }

        return cors;
    }

    /// <summary>
    /// The grouped entry's origin collection is assigned directly, not copied. Headers and max age
    /// are not set here.
    /// </summary>
    CorsRule Convert(CorsGroupedEntry entry)
    {
        return new CorsRule()
        {
            AllowedOrigins = entry.Origins,
            AllowedMethods = ConvertMethods(entry.Methods)
        };
    }

    [Import]
    Lazy<ICorsGroupingService> m_CorsGroupingService;

    [Import]
    Lazy<IAzureFileSystemService> FileSystemService;

    public Task SetCorsAsync(IProject project, string serviceName, CorsConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The grouping service turns the flat entries into grouped entries, each with an origin
        // list and one method set, which undoes the flattening done by GetCorsAsync.
        var groupedEntries = m_CorsGroupingService.Value.GetConvolutedEntries(configuration);
        // Select is lazy, so the rules are built only when UpdateCorsRules enumerates them, after
        // the current properties have been fetched.
        var corsRules = groupedEntries.Select(Convert);

        return SetServicePropertiesAsync(project, serviceName, corsRules, cancellationToken);
    }
}
