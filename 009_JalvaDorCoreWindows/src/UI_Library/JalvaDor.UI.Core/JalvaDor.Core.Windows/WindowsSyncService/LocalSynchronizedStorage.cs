using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Data.Properties;

/// <summary>
/// Provides access to the Windows File Synchronization Service.
/// </summary>
[Export(typeof(ISynchronizedStorageProvider))]
[Export(typeof(ILocalSynchronizedStorage))]
internal sealed class LocalSynchronizedStorage : ILocalSynchronizedStorage, ISynchronizedStorageProvider, IReadOnlyProperties
{
    #region [Private] Fields/Constants + Shared Members

    private static readonly Guid Sid = new Guid("1E8E4D57-81DF-4baa-AC4E-9E8F165D1B31");
    private readonly object _syncLock = new object();
    private DateTime? _appDataCacheTime;
    private string _appDataPath;

    /// <summary>
    /// Contains a safe to assign/use version of <see cref="BaseLocation"/>.
    /// </summary>
    private static volatile string _baseLocation;

    #endregion


    public Guid ID { get { return Sid; } }

    /// <summary>
    /// Determines whether the Windows File Synchronization Service is available.
    /// </summary>
    /// <returns><b>true</b> if the Windows File Synchronization Service is available; otherwise, <b>false</b>.</returns>
    [DebuggerStepThrough]
    public bool IsAvailable()
    {
        try
        {
            if (Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\SyncUI").GetValue("LastWriteTime") != null)
            {
                // This is a definitive sign the Windows File Synchronization Service has been initialized previously.
                return true;
            }

            return BaseLocation != null;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Retrieves the Windows File Synchronization Service application data folder path.
    /// </summary>
    /// <returns>The path to the Windows File Synchronization Service application data folder, or <b>null</b> if such path is not available.</returns>
    public string GetAppDataPath()
    {
        lock (_syncLock)
        {
            return GetAppDataPathInternal();
        }
    }

    private string GetAppDataPathInternal()
    {
        try
        {
            string baseLocation = BaseLocation;
            if (!File.Exists(baseLocation))
            {
                return null;
            }

            DateTime baseLocationModDate = File.GetLastWriteTimeUtc(baseLocation);

            if (!_appDataCacheTime.HasValue || _appDataCacheTime.Value != baseLocationModDate)
            {
                // Extract the application data path from base location file.
                string appDataPath = GetAppDataPathFromBaseLocationFile(baseLocation);
                if (!string.IsNullOrEmpty(appDataPath))
                {
                    _appDataPath = Path.Combine(appDataPath, ".SyncID");
                }
                else
                {
                    _appDataPath = null;
                }

                _appDataCacheTime = baseLocationModDate;
            }

            return _appDataPath;
        }
        catch
        {
            return null;
        }
    }

    private static string BaseLocation
    {
        get
        {
            if (_baseLocation != null)
            {
                return _baseLocation;
            }

            try
            {
                // Roaming.
                string baseLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Sync Center\BaseLocations.cfg");
                if (!File.Exists(baseLocation))
                {
                    // Local.
                    baseLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Windows\Sync Center\BaseLocations.cfg");
                }

                _baseLocation = baseLocation;
            }
            catch
            {
            }

            return _baseLocation;
        }
    }

    private string GetAppDataPathFromBaseLocationFile(string path)
    {
        try
        {
            string[] lines = File.ReadAllLines(path);
            // Content is encoded in Base64.
            byte[] binary = Convert.FromBase64String(lines[1]);
            return Encoding.UTF8.GetString(binary);
        }
        catch
        {
            return null;
        }
    }

    public IReadOnlyProperties Metadata => this;

    public object this[string name]
    {
        get
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            switch (name)
            {
                case "Label":
                {
                    return "Synchronization Storage";
                }

                case "Priority":
                {
                    return Resources2.GetBitmapFirst();
                }

                case "HasWriteOnceTrait":
                {
                    return 1;
                }
            }

            return null;
        }
    }
}
