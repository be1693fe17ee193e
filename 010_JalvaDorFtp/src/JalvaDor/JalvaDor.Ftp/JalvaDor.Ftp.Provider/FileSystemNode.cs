/*
 * Provides a node type that stores read-only and hidden flags, and a generic cache that hands out
 * one provider per service name and project. TryGetProvider searches the cache while holding a
 * lock on the instance. On a miss, or when the project's ETag has changed since the entry was
 * stored, it calls QueryProvider, which asks the abstract CreateProvider for a new provider and
 * records it together with the project's current ETag. Projects are held weakly, so an entry
 * disappears once its project is garbage-collected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Ftp.Contracts.FileSystem;

internal sealed class FtpNode : FileSystemNodeBase, IFtpFileSystemNode
{
    #region IFtpFileSystemNode Members

    /// <summary>
    /// Backing state for the Get/Set pairs below; both flags start false and are read and written
    /// without synchronization.
    /// </summary>
    private bool isReadOnly;
    private bool isHidden;

    public bool GetReadOnly()
    {
        return isReadOnly;
    }

    public void SetReadOnly(bool value)
    {
        isReadOnly = value;
    }

    public bool GetHidden()
    {
        return isHidden;
    }

    public void SetHidden(bool value)
    {
        isHidden = value;
    }

    #endregion
}

internal abstract class ProviderCache<T> where T : class
{
    #region Construction

    /// <summary>
    /// Outer key is the service name, with null stored as the empty string; the inner
    /// ConditionalWeakTable maps each project to the ETag it had at creation time and the provider.
    /// The dictionary is created lazily on the first successful creation.
    /// </summary>
    private Dictionary<string, ConditionalWeakTable<JalvaDor.Contracts.Projects.IProject, Tuple<string, T>>> m_ProviderCache;

    #endregion

    #region Core

    /// <summary>
    /// A null result means no provider is available, and QueryProvider then returns null without
    /// caching anything.
    /// </summary>
    protected abstract T CreateProvider(JalvaDor.Contracts.Projects.IProject project, string serviceName);

    protected ProviderCache()
    {
    }

    /// <summary>
    /// Called only from TryGetProvider while its lock is held, so the dictionary is never touched
    /// concurrently.
    /// </summary>
    private T QueryProvider(JalvaDor.Contracts.Projects.IProject project, string serviceName)
    {
        // Create new provider.
        var provider = CreateProvider(project, serviceName);
        if (provider == null)
            return null;

        // Maps null to the same key that TryGetProvider builds with ??, so default lookups find
        // default stores.
        if (serviceName == null)
            serviceName = string.Empty;

        // Add provider to cache.
        if (m_ProviderCache == null)
            m_ProviderCache = new Dictionary<string, ConditionalWeakTable<JalvaDor.Contracts.Projects.IProject, Tuple<string, T>>>();

        ConditionalWeakTable<JalvaDor.Contracts.Projects.IProject, Tuple<string, T>> projectProviderCache;

        if (!m_ProviderCache.TryGetValue(serviceName, out projectProviderCache))
        {
            projectProviderCache = new ConditionalWeakTable<JalvaDor.Contracts.Projects.IProject, Tuple<string, T>>();
            m_ProviderCache.Add(serviceName, projectProviderCache);
        }

        Tuple<string, T> projectProviderCacheEntry;

        // ConditionalWeakTable.Add throws on a duplicate key, so the new pair is added only when
        // the project has no entry for this service.
        if (!projectProviderCache.TryGetValue(project, out projectProviderCacheEntry))
        {
            // Captures the ETag now; later lookups compare it ordinally with the project's current
            // ETag.
            projectProviderCacheEntry = new Tuple<string, T>(project.ETag, provider);
            projectProviderCache.Add(project, projectProviderCacheEntry);
        }

        return provider;
    }

    /// <summary>
    /// The default provider is whatever is stored under the empty service name.
    /// </summary>
    public bool TryGetDefault(JalvaDor.Contracts.Projects.IProject project, out T provider)
    {
        return TryGetProvider(project, null, out provider);
    }

    public bool TryGetProvider(JalvaDor.Contracts.Projects.IProject project, string serviceName, out T provider)
    {
        provider = null;

        lock (this)
        {
            if (m_ProviderCache != null)
            {
                // Look into existing cache.
                ConditionalWeakTable<JalvaDor.Contracts.Projects.IProject, Tuple<string, T>> projectProviderCache;
                Tuple<string, T> projectProviderCacheEntry;

                // Example: an entry stored while ETag was "a" and looked up after it became "b" is
                // removed, and control falls through to QueryProvider, which stores a fresh
                // provider tagged "b".
                if (m_ProviderCache.TryGetValue(serviceName ?? string.Empty, out projectProviderCache) &&
                    projectProviderCache.TryGetValue(project, out projectProviderCacheEntry))
                {
                    // Verify entry.
                    if (!projectProviderCacheEntry.Item1.Equals(project.ETag, StringComparison.Ordinal))
                    {
                        // Tag mismatch, invalidate existing provider entry.
                        projectProviderCache.Remove(project);
                    }
                    else
                    {
                        // OK, use cached provider.
                        provider = projectProviderCacheEntry.Item2;
                        return true;
                    }
                }
            }

            // Create new provider and cache it.
            provider = QueryProvider(project, serviceName);
        }

        // True when a cached provider was found or CreateProvider returned one.
        return provider != null;
    }

    #endregion
}
