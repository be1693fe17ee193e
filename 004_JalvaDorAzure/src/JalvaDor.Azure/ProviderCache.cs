/*
 * Caches providers per service name and per project, and rebuilds one when the project's ETag
 * changes. The outer dictionary is keyed by service name, with null mapped to an empty string.
 * Each inner ConditionalWeakTable holds the project weakly, paired with the ETag seen at creation
 * and the provider. TryGetProvider serves a cached provider while the ETag still matches;
 * otherwise it drops the entry and calls CreateProvider through CreateAndCacheProvider, all under
 * one lock.
 */
using JalvaDor.Contracts.Projects;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal abstract class ProviderCache<TProvider>
    where TProvider : class
{
    private Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, TProvider>>> m_Cache;

    protected abstract TProvider CreateProvider(IProject project, string oCloudBlobStorageServiceName);

    private TProvider CreateAndCacheProvider(IProject project, string oCloudBlobStorageServiceName)
    {
        var oClient = CreateProvider(project, oCloudBlobStorageServiceName);
        // A null from CreateProvider is not cached, so the next lookup tries again and
        // TryGetProvider returns false.
        if (oClient == null)
            return null;

        if (oCloudBlobStorageServiceName == null)
            oCloudBlobStorageServiceName = string.Empty;

        if (m_Cache == null)
            m_Cache = new Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, TProvider>>>();

        if (!m_Cache.TryGetValue(oCloudBlobStorageServiceName, out var inCloudStorageClientEntry))
        {
            inCloudStorageClientEntry = new ConditionalWeakTable<IProject, Tuple<string, TProvider>>();
            m_Cache.Add(oCloudBlobStorageServiceName, inCloudStorageClientEntry);
        }

        // TryGetProvider has already removed any stale entry, so the add normally happens; if an
        // entry is still present it is kept, and the new provider is returned without being
        // cached.
        if (!inCloudStorageClientEntry.TryGetValue(project, out var inCloudStorageClientInfo))
        {
            inCloudStorageClientInfo = new Tuple<string, TProvider>(project.ETag, oClient);
            inCloudStorageClientEntry.Add(project, inCloudStorageClientInfo);
        }

        return oClient;
    }

    /// <summary>
    /// Tries to get a provider.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <param name="provider">Provider. Only valid when the provider is found.</param>
    public bool TryGetProvider(IProject project, out TProvider provider) => TryGetProvider(project, null, out provider);

    /// <summary>
    /// Tries to get a provider.
    /// </summary>
    /// <param name="project">Project</param>
    /// <param name="name">Service name.</param>
    /// <param name="provider">Provider. Only valid when the provider is found.</param>
    public bool TryGetProvider(IProject project, string name, out TProvider provider)
    {
        provider = null;

        // The lock spans both lookup and creation, so two callers for the same key cannot both
        // add, which would make ConditionalWeakTable.Add throw on the duplicate project.
        lock (this)
        {
            // Check the values in the cache first.

            if (m_Cache != null)
            {
                if (m_Cache.TryGetValue(name ?? string.Empty, out var inCloudStorageClientEntry) &&
                    inCloudStorageClientEntry.TryGetValue(project, out var inCloudStorageClientInfo))
                {
                    // Example: cached with ETag "1" while the project now reports "2": the entry
                    // is removed, and a new provider is built and stored with "2".
                    if (!inCloudStorageClientInfo.Item1.Equals(project.ETag, StringComparison.Ordinal))
                    {
                        inCloudStorageClientEntry.Remove(project);
                    }
                    else
                    {
                        provider = inCloudStorageClientInfo.Item2;
                        return true;
                    }
                }
            }

            // Create and cache a new value.

            provider = CreateAndCacheProvider(project, name);
        }

        return provider != null;
    }
}
