/*
 * Converts a connection store saved by DataContractSerializer, plus a legacy settings text file,
 * into a new namespaced XML store. Save reads both sources and ignores read failures. It orders
 * the connections by priority, turns each one into an element holding its number, name and
 * settings, and writes the document. It then writes the legacy text back and asks the shell
 * settings service to reload. The old file is deleted only when no exception was raised during the
 * conversion. The ParseSetting, SerializeSetting and WriteSetting helpers split each connection's
 * "key=value;" string so that selected entries become their own elements and the rest stay
 * together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Core.Cloud.ConnectionStorage.Convert;

#pragma warning disable CS1591

sealed
partial class CloudConnectionStore
{
    #region Construction

    /// <summary>
    /// All three paths are derived from the folder of filePath, so the old and legacy files are
    /// expected to sit beside the new one.
    /// </summary>
    public CloudConnectionStore(string filePath)
    {
        _folderPath = Path.GetDirectoryName(filePath);
        _oldFilePath = Path.Combine(_folderPath, ResourceStrings.GetResourceText(461344988));
        _legacyFilePath = Path.Combine(_folderPath, ResourceStrings.GetResourceText(461345014));

        _filePath = filePath;

        if (filePath == null)
            throw new ArgumentNullException();
    }

    #endregion

    string _folderPath;
    string _oldFilePath;
    string _legacyFilePath;
    string _filePath;

    /// <summary>
    /// MEF composition sets these imports. Save uses them to protect values and to reload settings,
    /// so the instance must be composed before Save is called.
    /// </summary>
    [Import]
    IShellSettingsService _shellSettingsService;

    [Import]
    IDataProtectionService _dataProtectionService;

    /// <summary>
    /// Written twice into the root of every new document.
    /// </summary>
    Version _currentVersion = new Version(1, 9);
    string _legacySettingsStoreID = ResourceStrings.GetResourceText(461344869);
    XNamespace _ns = ResourceStrings.GetResourceText(461344818);

    public void Save()
    {
        // A reader for the old CloudConnectionStorageData file.
        var serializer = new[] { typeof(CloudConnectionStorageData) }.Select(t => new DataContractSerializer(t)).FirstOrDefault();

        CloudConnectionStorageData settings = null;
        try
        {
            using (var stream = new FileStream(_oldFilePath, FileMode.Open))
                settings = (CloudConnectionStorageData)serializer.ReadObject(stream);
        }
        catch
        {
            // ignore all errors
        }

        string settingsText = null;
        try
        {
            settingsText = File.ReadAllText(_legacyFilePath);
        }
        catch
        {
            // ignore all errors
        }

        // If the old file could not be read or holds no connection list, nothing is written and
        // the old file stays in place.
        if (settings?.Connections != null)
        {
            try
            {
                var connections = settings.Connections
            .OrderBy(i => i.Priority)
            .Select(connection => SerializeConnection(connection, settingsText))
            .ToArray();

                // An empty list writes no file, but the old file is still deleted below because no
                // exception occurred.
                if (connections.Count() > 0)
                {
                    using (var stream = File.Create(_filePath))
                    {
                        var document = new XDocument();

                        var root = new XElement(_ns + ResourceStrings.GetResourceText(461345005));
                        document.Add(root);

                        root.Add(new XElement(_ns + ResourceStrings.GetResourceText(461344926), _currentVersion.ToString()));
                        root.Add(new XElement(_ns + ResourceStrings.GetResourceText(461344904), _currentVersion.ToString()));
                        // Each save generates a fresh store ID from a new Guid.
                        root.Add(new XElement(_ns + ResourceStrings.GetResourceText(461344931), GetStoreID(Guid.NewGuid())));

                        var connectionStore = new XElement(_ns + ResourceStrings.GetResourceText(461344938));
                        root.Add(connectionStore);

                        foreach (var connectionDesc in connections)
                        {
                            // Entries without a protocol name get no connection element.
                            if (connectionDesc == null || connectionDesc.ProtocolName == null)
                                continue;

                            var connectionElement = new XElement(_ns + ResourceStrings.GetResourceText(461345627));
                            connectionStore.Add(connectionElement);

                            connectionElement.Add(new XElement(_ns + ResourceStrings.GetResourceText(461344931), connectionDesc.Number));
                            connectionElement.Add(new XElement(_ns + ResourceStrings.GetResourceText(461345605), connectionDesc.Name));

                            var settingsElement = new XElement(_ns + ResourceStrings.GetResourceText(461345650));
                            connectionElement.Add(settingsElement);

                            WriteSetting(settingsElement, ResourceStrings.GetResourceText(461345638), connectionDesc.ProtocolName);
                            WriteSetting(settingsElement, connectionDesc.Settings);
                        }

                        var legacyXmlSettings = new XElement(_ns + ResourceStrings.GetResourceText(461345556));
                        root.Add(legacyXmlSettings);

                        var legacyStore = new XElement(_ns + ResourceStrings.GetResourceText(461345542));
                        legacyXmlSettings.Add(legacyStore);

                        legacyStore.Add(new XElement(_ns + ResourceStrings.GetResourceText(461344931), _legacySettingsStoreID));

                        // The legacy store lists each entry's Number again.
                        foreach (var connectionDesc in connections)
                        {
                            legacyStore.Add(new XElement(_ns + ResourceStrings.GetResourceText(461345585), connectionDesc.Number));
                        }

                        document.Save(stream);
                    }

                    // The legacy text is written back and the shell service reloads it only when
                    // it was read successfully.
                    if (settingsText != null)
                    {
                        File.WriteAllText(_legacyFilePath, settingsText);
                        _shellSettingsService.ReloadData();
                    }
                }
            }
            catch
            {
                // ignore all errors, but keep the old connection file
                return;
            }

            // Reached only when the conversion finished without an exception.
            File.Delete(_oldFilePath);
        }
    }

    /// <summary>
    /// Splits "key=value;key=value" into a case-insensitive map. For example, "A=1; B = 2" gives
    /// A→"1" and B→"2". Keys are trimmed, and so is the final value, but middle values are kept as
    /// written.
    /// </summary>
    static IDictionary<string, string> ParseSetting(string setting)
    {
        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        int i = 0;
        while (i < setting.Length)
        {
            int p1 = setting.IndexOf('=', i);
            if (p1 == -1)
                throw new Exception(ResourceStrings.GetResourceText(461345571));

            string key = setting.Substring(i, p1 - i).Trim();

            // A key repeated in any casing throws, so "a=1;A=2" is rejected.
            if (settings.ContainsKey(key))
                throw new Exception(String.Format(ResourceStrings.GetResourceText(461345778), key));

            int p2 = setting.IndexOf(';', p1);
            if (p2 == -1)
            {
                settings.Add(key, setting.Substring(p1 + 1).Trim());
                return settings;
            }

            settings.Add(key, setting.Substring(p1 + 1, p2 - p1 - 1));

            // skip ';'
            i = p2 + 1;
        }

        // Reached for an empty string, or when the text ends with ';' (for example "a=1;"). Input
        // always ends on a value without a trailing separator.
        throw new Exception(ResourceStrings.GetResourceText(461345685));
    }

    /// <summary>
    /// Rebuilds the string in the dictionary's enumeration order, with ';' between entries.
    /// </summary>
    string SerializeSetting(IDictionary<string, string> settings)
    {
        var sb = new StringBuilder();

        foreach (var i in settings)
        {
            WriteSetting(sb, i.Key, i.Value);
        }

        return sb.ToString();
    }

    /// <summary>
    /// When parsing succeeds, one looked-up key becomes its own element, and every key found in
    /// FCConnectionStoreStandardSettingNames is dropped from the remainder. When parsing throws,
    /// the whole original string is written unchanged.
    /// </summary>
    void WriteSetting(XElement settingElements, string settings)
    {
        // We try hard to keep other attributes as-is.
        try
        {
            var setting = ParseSetting(settings);
            string name;
            if (setting.TryGetValue(ResourceStrings.GetResourceText(461345724), out name))
                WriteSetting(settingElements, ResourceStrings.GetResourceText(461345365), name);
            foreach (string i in setting.Keys.Where(key => FCConnectionStoreStandardSettingNames.Contains(key)).ToArray())
                setting.Remove(i);
            settings = SerializeSetting(setting);
        }
        catch
        {
            // continue
        }

        // This element name is one that IsPasswordSetting accepts, so the combined remainder
        // string is passed to the data protection service whenever it is non-empty.
        WriteSetting(settingElements, ResourceStrings.GetResourceText(461345355), settings);
    }

    /// <summary>
    /// The key is used directly as the element's local name, so it must be a valid XML name.
    /// </summary>
    void WriteSetting(XElement settingElements, string key, string value)
    {
        settingElements.Add(new XElement(_ns + key, EncryptPassword(key, value)));
    }

    /// <summary>
    /// A separator goes only between entries, never before the first one.
    /// </summary>
    static void WriteSetting(StringBuilder sb, string setting)
    {
        if (sb.Length != 0)
            sb.Append(';');
        sb.Append(setting);
    }

    static void WriteSetting(StringBuilder sb, string key, string value)
    {
        WriteSetting(sb, key + ResourceStrings.GetResourceText(461345404) + value);
    }

    string GetStoreID(Guid storeID)
    {
        // Formats the Guid with a format string from the resources and upper-cases the result.
        return storeID.ToString(ResourceStrings.GetResourceText(461344893)).ToUpperInvariant();
    }

    /// <summary>
    /// Null or empty values are returned as they are. Values under a name that IsPasswordSetting
    /// accepts are protected with CurrentUser scope, so only the same Windows user can unprotect
    /// them.
    /// </summary>
    string EncryptPassword(string settingName, string value)
    {
        if (String.IsNullOrEmpty(value))
            return value;

        if (IsPasswordSetting(settingName))
            value = _dataProtectionService.Protect(value, DataProtectionScope.CurrentUser);

        return value;
    }

    /// <summary>
    /// Compares names by exact, case-sensitive equality against two resource names.
    /// </summary>
    static bool IsPasswordSetting(string settingName)
    {
        if (settingName == ResourceStrings.GetResourceText(461345355) ||
            settingName == ResourceStrings.GetResourceText(461345461))
            return true;

        return false;
    }
}
#pragma warning restore CS1591
