/*
 * Provides storage under two exported contracts. It reports a fixed identity and judges
 * availability by whether a current-user registry key can be opened. It finds an app-data folder
 * under the user profile. It also serves its own metadata through a name-keyed indexer. Metadata
 * returns the instance itself, so any metadata lookup goes through that indexer.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Data;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Storage.Synchronized;

/// <summary>
/// The default data provider.
/// </summary>
[Export(typeof(ISynchronizedStorageProvider))]
[Export(typeof(ILocalSynchronizedStorage))]
internal sealed class RegistryStorageProvider : ILocalSynchronizedStorage, ISynchronizedStorageProvider, IReadOnlyProperties
{
    #region fields

    /// <summary>
    /// The value of the ID.
    /// </summary>
    private static readonly Guid VALUE__ID = new Guid(StringResolver.GetString(-1741631703));

    #endregion

    #region ILocalSynchronizedStorage + ISynchronizedStorageProvider

    /// <inheritdoc/>
    public Guid ID
    {
        get { return VALUE__ID; }
    }

    /// <inheritdoc/>
    public bool IsAvailable()
    {
        try
        {
            // OpenSubKey opens the key read-only and gives null when it does not exist; any
            // exception, such as denied access, is also treated as unavailable.
            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringResolver.GetString(-1741631490)) != null;
        }
        catch
        {
            return false;
        }
    }

    /// <inheritdoc/>
    [System.Diagnostics.DebuggerStepThrough]
    public string GetAppDataPath()
    {
        // Null comes back both when the folder does not exist and when resolving or probing it
        // throws, so callers need only a null check.
        try
        {
            var result = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), StringResolver.GetString(-1741631546));
            if (!System.IO.Directory.Exists(result))
            {
                return null;
            }

            return result;
        }
        catch
        {
        }

        return null;
    }

    /// <inheritdoc/>
    public IReadOnlyProperties Metadata
    {
        get { return this; }
    }

    /// <inheritdoc/>
    public object this[string name]
    {
        get
        {
            // Null or empty names give null, as does any name not matched below, so unknown
            // metadata keys never throw.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (name == StringResolver.GetString(-1741633468))
            {
                return StringResolver.GetString(-1741631564);
            }

            if (name == StringResolver.GetString(-1741633486))
            {
                return Resources2.GetBitmapThird();
            }

            if (name == StringResolver.GetString(-1741633503))
            {
                return 4;
            }

            return null;
        }
    }

    #endregion
}
