/*
 * Checks whether a project suits local file handling and hands out one lazily created local file
 * system provider, shared by both provider getters. A project is valid when one of its properties
 * matches a fixed value, ignoring case. The provider is built on first request, receives its
 * imports from the composition service and is then cached under a lock on the instance.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Projects;

[Export(typeof(ILocalFileSystemService))]
internal sealed class LocalFileSystemService : ILocalFileSystemService
{
    #region fields

    /// <summary>
    /// Service property.
    /// </summary>
    [Import]
    private JalvaDor.Contracts.ComponentModel.Composition.IComponentCompositionService _serviceProperty;

    /// <summary>
    /// The cached provider.
    /// </summary>
    private LocalFileSystemProvider _cachedProvider;

    #endregion

    /// <inheritdoc/>
    public bool IsProjectValid(IProject project)
    {
        // A project that is not a property container makes this cast throw.
        var basePropValue = ((IProjectPropertyGroupContainer)project).GetProperty(StringResolver.GetString(-1741634852));
        // Calling Equals on the fixed string keeps a null property value from throwing; null
        // simply compares unequal.
        return StringResolver.GetString(-1741634875).Equals(basePropValue, StringComparison.OrdinalIgnoreCase);
    }

    /// <inheritdoc/>
    public ILocalFileSystemProvider GetProvider()
    {
        return this._GetProvider();
    }

    /// <inheritdoc/>
    public IFileSystemContextInfoProvider GetContextInfoProvider()
    {
        return this._GetProvider();
    }

    private LocalFileSystemProvider _GetProvider()
    {
        LocalFileSystemProvider value;
        lock (this)
        {
            value = this._cachedProvider;
        }

        if (value == null)
        {
            value = new LocalFileSystemProvider();
            // Imports are satisfied before the provider is cached, so callers that read the cache
            // only ever see a composed instance.
            this._serviceProperty.SatisfyImportsOnce(value);

            lock (this)
            {
                this._cachedProvider = value;
            }
        }

        return value;
    }
}
