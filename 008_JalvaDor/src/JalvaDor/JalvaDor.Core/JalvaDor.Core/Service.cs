/*
 * Resolves per-project providers by asking composed factories in turn, and persists data: it opens
 * property stores from sliced storage, loads and saves protected password entries, and lists
 * storage directories. Each provider service pulls every registered factory from the composition
 * service on each call. It returns the first provider a factory accepts, or throws an exception
 * carrying the project ID. Opening a property store falls back to an empty store when the file is
 * absent or cannot be read. Saving passwords protects names and values once, then caches the
 * protected forms on each entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Data.Storage.Sliced;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Protection;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;

namespace Services
{
    [Export(typeof(IFileSystemProviderService))]
    [Export(typeof(IFileSystemContextInfoProviderService))]
    sealed class FileSystemProviderService :
        IFileSystemProviderService,
        IFileSystemContextInfoProviderService
    {
        /// <summary>
        /// Set by MEF through [Import]; both GetProvider methods dereference it, so they only work
        /// after composition has filled it in.
        /// </summary>
        [Import] IComponentCompositionService ServiceLocator;

        IFileSystemProvider IFileSystemProviderService.GetProvider(IProject project, string @by)
        {
            // Factories are resolved afresh on every call, and the order they come back in decides
            // which one wins when several accept the same project.
            var factories = ServiceLocator.ResolveAll<IFileSystemProviderFactory>();

            IFileSystemProvider provider;
            foreach (var f in factories)
            {
                if (f.TryGetProvider(project, @by, out provider))
                    return provider;
            }

            // Reached when the factory list is empty or every factory declined; the message is a
            // resource text with the project ID appended.
            throw new Exception(ResourceStrings.GetResourceText(461351387) + project.ID);
        }

        IFileSystemContextInfoProvider IFileSystemContextInfoProviderService.GetProvider(IProject project, string @by)
        {
            var factories = ServiceLocator.ResolveAll<IFileSystemContextInfoProviderFactory>();

            IFileSystemContextInfoProvider provider;
            foreach (var f in factories)
            {
                if (f.TryGetProvider(project, @by, out provider))
                    return provider;
            }

            throw new Exception(ResourceStrings.GetResourceText(461351320) + project.ID);
        }
    }

    [Export(typeof(IPropertyStoreService))]
    sealed partial class PropertyStoreService :
        IPropertyStoreService
    {
        /// <summary>
        /// Returns a store loaded from file by on disk as when both exist and parse, and an empty
        /// store sharing the same handle otherwise.
        /// </summary>
        public IPropertyStore OpenOrCreate(string @as, string by, PropertyStoreType @do)
        {
            Stream fr = null;

            // A FileNotFoundException anywhere in this block leaves fr null, so the caller gets an
            // empty store instead of an error.
            try
            {
                // The existence check comes before OpenOrCreateDisk, so this path only opens a
                // disk already reported to exist.
                if (slicedStorage.Value.DoesDiskExist(@as))
                {
                    var disk = slicedStorage.Value.OpenOrCreateDisk(@as);
                    if (disk.DoesFileExist(by))
                        fr = disk.OpenFile(by, FileMode.Open, FileAccess.Read);
                }
            }
            catch (FileNotFoundException)
            {
            }

            // The handle records this service, the store type, the disk name and the file name,
            // and both the loaded and the empty store receive it.
            var handle = new PropertyBag();
            handle.Attach(this);
            handle.Attach(@do);
            handle.Attach(@as);
            handle.AttachName(by);

            if (fr != null)
            {
                try
                {
                    // Any read failure is traced and swallowed, falling through to the empty
                    // store; the finally disposes the stream after OpenWithOptions returns or
                    // throws.
                    return OpenWithOptions(fr, @do, handle);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
                finally
                {
                    fr.Dispose();
                }
            }

            return new EmptyPropertyStore(handle);
        }
    }

    sealed partial class PasswordManagerService :
        IPasswordManagerService
    {
        /// <summary>
        /// Loads at most once under syncRoot; if LoadPasswords throws, passwords stays null and the
        /// next call tries again.
        /// </summary>
        void EnsurePasswordsLoaded()
        {
            lock (syncRoot)
            {
                if (passwords != null)
                    return;

                try
                {
                    passwords = LoadPasswords();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
        }

        void SavePasswords(Dictionary<string, PasswordEntry> cache)
        {
            // A fresh store is filled from cache alone, so the saved set holds exactly the entries
            // in cache.
            var pf = propertyStore.Value.Create();

            foreach (var c in cache)
            {
                string key, value;

                // Protected forms are computed only when missing and written back onto the entry,
                // so later saves reuse them; both use the current-user scope.
                if (c.Value.StoredName == null)
                    c.Value.StoredName = protectionService.Value.Protect(c.Key, DataProtectionScope.CurrentUser);

                key = c.Value.StoredName;

                if (c.Value.ProtectedPassword == null)
                    c.Value.ProtectedPassword = protectionService.Value.SecureProtect(c.Value.Password, DataProtectionScope.CurrentUser);

                value = c.Value.ProtectedPassword;

                pf[key] = value;
            }

            try
            {
                // A failed save is only traced, so the caller cannot tell it happened.
                propertyStore.Value.Save(pf, ResourceStrings.GetResourceText(461350714), ResourceStrings.GetResourceText(461350855), PropertyStoreType.User);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }
    }

    sealed partial class SlicedDataStorageService :
        ISlicedDataStorageService
    {
        /// <summary>
        /// Walks exactly five directory levels below the settings directory and yields the root
        /// path of each fifth-level directory for which ReadDiskDocument returns a disk. Other
        /// levels are never read, a missing root yields nothing, and because of yield the walk runs
        /// only as the caller enumerates.
        /// </summary>
        IEnumerable<string> ListDirectories()
        {
            var root = GetSettingsDirectory();

            if (!Directory.Exists(root))
                yield break;

            foreach (var platform in Directory.EnumerateDirectories(root))
            {
                foreach (var company in Directory.EnumerateDirectories(platform))
                {
                    foreach (var product in Directory.EnumerateDirectories(company))
                    {
                        foreach (var version in Directory.EnumerateDirectories(product))
                        {
                            foreach (var solution in Directory.EnumerateDirectories(version))
                            {
                                var disk = ReadDiskDocument(solution);
                                if (disk == null)
                                    continue;

                                yield return disk.GetRootPath();
                            }
                        }
                    }
                }
            }
        }
    }

    [Export(typeof(ITablesProviderService))]
    [Export(typeof(ITablesContextInfoProviderService))]
    sealed partial class TablesProviderService :
        ITablesProviderService,
        ITablesContextInfoProviderService
    {
        [Import] IComponentCompositionService Locator;

        /// <summary>
        /// Same first-accepting-factory lookup as the file system service, keyed on the project
        /// alone.
        /// </summary>
        ITablesProvider ITablesProviderService.GetProvider(IProject project)
        {
            var factories = Locator.ResolveAll<ITablesProviderFactory>();

            ITablesProvider provider;
            foreach (var f in factories)
            {
                if (f.TryGetProvider(project, out provider))
                    return provider;
            }

            throw new Exception(ResourceStrings.GetResourceText(461350836) + project.ID);
        }

        ITablesContextInfoProvider ITablesContextInfoProviderService.GetProvider(IProject project)
        {
            var factories = Locator.ResolveAll<ITablesContextInfoProviderFactory>();

            ITablesContextInfoProvider provider;
            foreach (var f in factories)
            {
                if (f.TryGetProvider(project, out provider))
                    return provider;
            }

            throw new Exception(ResourceStrings.GetResourceText(461350520) + project.ID);
        }
    }
}
