// Missing from the first commit: the string table behind StringTable.Get(id) in AzureStorageCloudProvider
// (BELVOVEX/AzureStorageCloudProvider.cs), keyed as the calls are; each text inferred from its call site and from
// the Amazon and Google twins of the same code (node IDs "CP:Azure:{project}:{name}", the Open commands on F5).
using System.Collections.Generic;

static class StringTable
{
    static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        // node and tool window IDs, settings keys
        { 1536783586, "CP:Azure:{0}:{1}" },
        { 1536783720, "root" },
        { 1536783433, "Blobs:{0}" },
        { 1536783407, "Tables:{0}" },
        { 1536783409, "Queues:{0}" },
        { 1536783466, "{0}::AzLeftPanel" },
        { 1536783481, "{0}::AzRightPanel" },

        // project properties
        { 1536783387, "ConnectionString" },
        { 1536783563, "IsBlobStorage" },
        { 1536783575, "true" },

        // the service nodes
        { 1536783852, "Blob Storage" },
        { 1536783811, "Table Storage" },
        { 1536783824, "Queue Storage" },

        // their commands: F5; Ctrl+F5; Ctrl+Alt+F5 (hidden)
        { 1536783737, "Open" },
        { 1536783680, "Open in a new window" },
        { 1536783676, "Add to the main window" },
        { 1536783840, "Open in the background" },
        { 1536783692, "F5" },
        { 1536783656, "Control" },
        { 1536783646, "Control,Alt" },

        // copies of a tables or queues window asked for by its parameters (type, name)
        { 1536783800, "Queue" },
        { 1536783756, "Table" },
        { 1536783744, "parameters" },
        { 1536783781, "The storage service type is not supported." },
    };

    public static string Get(int id) => Texts[id];
}
