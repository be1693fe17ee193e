// The piece of CloudConnectionStore lost from the first commit: how a legacy connection becomes a workspace project.
using System;
using System.Collections.Generic;
using JalvaDor.Core.Cloud.ConnectionStorage.Convert;

partial class CloudConnectionStore
{
    /// <summary>The settings every connection string names, which the project keeps elsewhere (its name and type).</summary>
    static readonly HashSet<string> FCConnectionStoreStandardSettingNames =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Provider", "Protocol", "Type", "Name", "DisplayName" };

    sealed class ConnectionDescriptor
    {
        public int Number;
        public string Name;
        public string ProtocolName;
        public string Settings;
    }

    /// <summary>
    /// A legacy connection: its number, its name, its type (the connection string's "Provider"/"Protocol"/"Type"
    /// setting) and its connection string; a connection string that cannot be parsed gives no type (it is skipped).
    /// </summary>
    ConnectionDescriptor SerializeConnection(CloudConnectionStorageConnectionData connection, string settingsText)
    {
        string protocol = null;
        try
        {
            var settings = ParseSetting(connection.ConnectionString ?? string.Empty);
            if (!settings.TryGetValue("Provider", out protocol) && !settings.TryGetValue("Protocol", out protocol))
                settings.TryGetValue("Type", out protocol);
        }
        catch
        {
        }

        return new ConnectionDescriptor
        {
            Number = connection.Priority,
            Name = connection.DisplayName ?? connection.Id,
            ProtocolName = protocol,
            Settings = connection.ConnectionString
        };
    }
}
