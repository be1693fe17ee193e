// Added: JalvaDor.Core.Windows' string table, lost to the obfuscator; each text is inferred from its call site.
using System.Collections.Generic;

internal static class StringResolver
{
    public static string GetString(int id) => Strings.TryGetValue(id, out var s) ? s : throw new KeyNotFoundException(id.ToString());

    static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // FileSystemProviderBase: prefixes of paths that are not storage paths, path pieces, names, messages.
        { -1741632645, @"\\" }, { -1741632659, @"\\?\" }, { -1741632674, @"\\.\" }, { -1741632687, @"file:" },
        { -1741632701, @"http:" }, { -1741632716, @"https:" }, { -1741632730, @"ftp:" }, { -1741632744, @"~\" },
        { -1741632753, @"C:\" },
        { -1741632763, @"\" },
        { -1741632515, "/" },
        { -1741632523, "The path must be a path in this storage, not a local or network path." },
        { -1741632563, "New folder" },
        { -1741632580, "New folder ({0})" },
        { -1741632603, "nodeID" },
        { -1741632614, "-copy" },
        { -1741632626, "{0}-copy{1}" },
        { -1741632921, " - Copy" },
        { -1741632901, " - Copy ({0})" },
        // UriEscaper: RFC 3986 unreserved, RFC 1738 safe characters, the extra ones, the escape format.
        { -1741632990, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~" },
        { -1741632807, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789$-_.+!*'()," },
        { -1741632879, "/" },
        { -1741632888, "{0:X2}" },
        // LocalFileSystemService: the project property that marks the local disk connection, and its value.
        { -1741634852, "CloudProviderID" },
        { -1741634875, "Local" },
        // Operation annotations (keys shared with the core's PropertyKeys).
        { -1741631783, "NodeAttributes" },
        { -1741631810, "ToRecycleBin" },
        // Argument names.
        { -1741633157, "innerPolicy" },
        { -1741633168, "parameters" },
        { -1741633924, "key" },
        { -1741633935, "key" },
        // DPAPI entropy.
        { -1741633179, "JalvaDor.DataProtection" },
        // Settings.
        { -1741633555, "Settings.xml" },
        { -1741633574, "__Version" },
        { -1741633588, "The setting value cannot be serialized: its type is not a data contract type." },
        { -1741633630, "The setting is not found." },
        { -1741633946, "Modification of the reserved setting '{0}' is not allowed." },
        { -1741633978, "JalvaDor" },
        // Synchronized storage providers: IDs, registry keys, folders, metadata keys and labels.
        { -1741631583, "6F0B6A1E-3C5D-4C1B-9E5B-2B8F2C4D7A10" },
        { -1741631882, @"Software\Microsoft\OneDrive" },
        { -1741631956, @"Software\Microsoft\OneDrive\Accounts\Personal" },
        { -1741631990, @"Software\Microsoft\SkyDrive" },
        { -1741631939, "UserFolder" },
        { -1741631768, "OneDrive" },
        { -1741631703, "0C7A4E2B-9D61-4F3A-8B57-5E1D3A9C2F84" },
        { -1741631490, @"Software\Dropbox" },
        { -1741631546, "Dropbox" },
        { -1741631564, "Dropbox" },
        // The sync places' metadata keys: SynchronizedStorageProviderMetadataKeys, as 008 reads them.
        { -1741633468, "DisplayName" },
        { -1741633486, "LargeImage" },
        { -1741633503, "Priority" },
        // LocalFileSystemMonitor: WMI queries and properties, the watcher filter.
        { -1741635275, "__InstanceModificationEvent" },
        { -1741635309, "TargetInstance ISA 'Win32_LogicalDisk'" },
        { -1741635131, @"\\.\root\cimv2" },
        { -1741635149, "TargetInstance" },
        { -1741635170, "DeviceID" },
        { -1741635181, "FileSystem" },
        { -1741635198, "SELECT * FROM Win32_VolumeChangeEvent" },
        { -1741635498, "SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_LogicalDisk'" },
        { -1741635371, "SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_LogicalDisk'" },
        { -1741633708, "EventType" },
        { -1741633724, "DriveName" },
        { -1741633740, "DeviceID" },
        { -1741632258, "*" },
    };
}
