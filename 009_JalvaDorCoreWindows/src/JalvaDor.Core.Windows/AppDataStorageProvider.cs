/*
 * Reports a local synchronized storage as available only when a path string can be read from one
 * of three registry keys under the current user. The path is looked up again on every call, with
 * no caching. The instance is also its own metadata: a string-keyed indexer returns a fixed value
 * for each of three known keys.
 */
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;

[Export(typeof(ILocalSynchronizedStorage))]
[Export(typeof(ISynchronizedStorageProvider))]
internal sealed class AppDataStorageProvider : ILocalSynchronizedStorage, ISynchronizedStorageProvider, IReadOnlyProperties
{
    /// <summary>
    /// Parsed once when the type initializes. A string that is not a valid Guid would make type
    /// initialization fail.
    /// </summary>
    private static readonly Guid id = new Guid(StringResolver.GetString(-1741631583));

    public Guid ID
    {
        get { return id; }
    }

    public bool IsAvailable()
    {
        return GetAppDataPath() != null;
    }

    [DebuggerStepThrough]
    public string GetAppDataPath()
    {
        // The three keys are tried in order, and the same resolved value name is read from each. A
        // missing key makes OpenSubKey return null, and the resulting exception is swallowed, so
        // the next key is tried. A value that is not a string becomes null through "as" and also
        // falls through.
        try
        {
            var path = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(-1741631882)).GetValue(StringResolver.GetString(-1741631939)) as string;
            if (path != null)
                return path;
        }
        catch
        {
        }

        try
        {
            var path = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(-1741631956)).GetValue(StringResolver.GetString(-1741631939)) as string;
            if (path != null)
                return path;
        }
        catch
        {
        }

        try
        {
            var path = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(-1741631990)).GetValue(StringResolver.GetString(-1741631939)) as string;
            if (path != null)
                return path;
        }
        catch
        {
        }

        // Reached only when none of the three keys yields a string, which makes IsAvailable return
        // false.
        return null;
    }

    public IReadOnlyProperties Metadata
    {
        get { return this; }
    }

    public object this[string key]
    {
        get
        {
            // Null, empty and unrecognised keys all return null. The three recognised keys return
            // a resolved string, a bitmap and the integer 3.
            if (string.IsNullOrEmpty(key))
                return null;
            if (key == StringResolver.GetString(-1741633468))
                return StringResolver.GetString(-1741631768);
            if (key == StringResolver.GetString(-1741633486))
                return Resources2.GetBitmapFourth();
            if (key == StringResolver.GetString(-1741633503))
                return 3;
            return null;
        }
    }
}
