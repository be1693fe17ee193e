/*
 * Caches one provider per project and provider ID, and creates each one on demand through the
 * subclass's CreateProvider. Entries sit in a dictionary keyed by provider ID, with null stored as
 * the empty string, whose values are weak tables keyed by project, so a cache entry does not keep
 * its project alive. Each entry records the project's ETag at creation. A later lookup whose ETag
 * no longer matches drops the entry and builds a new provider. TryGetProvider does both lookup and
 * creation under a lock on the instance.
 */
using JalvaDor.Contracts.Projects;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

abstract class ProviderCache<T>
  where T : class
{

  Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, T>>> ProviderName;


  protected abstract T CreateProvider( IProject project, string providerID );


  protected ProviderCache() {
  }


  /// <summary>
  /// Called only from inside the lock in TryGetProvider. A null from CreateProvider is returned
  /// without caching, so the next lookup tries to create the provider again.
  /// </summary>
  T CreateAndCacheProvider( IProject project, string providerID ) {
    var provider = CreateProvider( project, providerID );
    if ( provider == null )
      return null;

    // Create the cache slots, if necessary.
    if ( providerID == null )
      providerID = string.Empty;
    if ( ProviderName == null )
      ProviderName = new Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, T>>>();
    ConditionalWeakTable<IProject, Tuple<string, T>> identifierCache;
    if ( !ProviderName.TryGetValue( providerID, out identifierCache ) ) {
      identifierCache = new ConditionalWeakTable<IProject, Tuple<string, T>>();
      ProviderName.Add( providerID, identifierCache );
    }

    // Add the slot, if necessary.
    Tuple<string, T> cachedProvider;
    if ( !identifierCache.TryGetValue( project, out cachedProvider ) ) {
      cachedProvider = new Tuple<string, T>( project.ETag, provider );
      identifierCache.Add( project, cachedProvider );
    }

    return provider;
  }

  public bool TryGetDefaultProvider( IProject project, out T provider ) {
    return TryGetProvider( project, null, out provider );
  }

  public bool TryGetProvider( IProject project, string providerID, out T provider ) {
    provider = null;

    lock( this ) {
      // Try to get the provider.
      if ( ProviderName != null ) {
        ConditionalWeakTable<IProject, Tuple<string, T>> identifierCache;
        if ( ProviderName.TryGetValue( providerID ?? string.Empty, out identifierCache ) ) {
          Tuple<string, T> cachedProvider;
          if ( identifierCache.TryGetValue( project, out cachedProvider ) ) {
            // The comparison is ordinal, so any change to the project's ETag string marks the
            // cached provider as stale.
            if ( !cachedProvider.Item1.Equals( project.ETag, StringComparison.Ordinal ) ) {
              // eTag mismatch, so clear it out and continue to recreate it.
              identifierCache.Remove( project );
            }
            else {
              provider = cachedProvider.Item2;
              return true;
            }
          }
        }
      } //Check for null

      // We must create the provider ourselves.
      provider = CreateAndCacheProvider( project, providerID );
    }
    // False only when no cached provider matched and CreateProvider returned null.
    return provider != null;
  }

} //ProviderCache
