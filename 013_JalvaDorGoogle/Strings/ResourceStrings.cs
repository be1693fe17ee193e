// The string table of JalvaDor.Google (lost): keyed as the calls are (ResourceStrings.ml and ResourceStrings.Get read
// the same table), each text inferred from its call site and from the Amazon and Azure twins of the same code.
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("JalvaDor.Google")]

internal static class ResourceStrings
{
    static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // GoogleStorageUIProvider: node IDs "CP:Google:{project}:{name}", the connection node's name part,
        // the storage node, its three commands (F5; Ctrl+F5; Ctrl+Alt+F5), the tool window and its panels' settings.
        { -421963018, "CP:Google:{0}:{1}" },
        { -421963213, "root" },
        { -421968413, "Cloud Storage" },
        { -421963198, "Open" },
        { -421963157, "Open in a new window" },
        { -421963121, "Add to the main window" },
        { -421963169, "F5" },
        { -421963149, "Control" },
        { -421963092, "Control,Alt" },
        { -421963074, "The storage service type is not supported." },
        { -421963061, "{0}::GsLeftPanel" },
        { -421963068, "{0}::GsRightPanel" },
        { -421963052, "Window:{0}" },
        // The project property whose change rebuilds the connection's windows: its connection string.
        { -421966050, "ConnectionString" },
        // GoogleStorageClassService: the descriptions of the storage classes.
        { -421963660, "Standard" },
        { -421963643, "Durable Reduced Availability" },
        // Same- and cross-project copy list builders: the annotation that has a copy keep the source's ACL
        // (GoogleFileOperationAnnotations.PreserveAcl, read by FileOperationAgent2).
        { -421969432, "Google.PreserveAcl" },
        // DeletionFileListBuilder: the annotation (and its value) that has a deletion leave the parents of the deleted
        // nodes alone.
        { -421967827, "Deletion.NormalizeParents" },
        { -421967808, "No" },
        // FilePropertySavingProvider: the kind of change that saves a bucket's CORS rules (the one other panels send).
        { -421969588, "BucketCORS" },
        // GoogleFileSystemProvider: the prefixes of object and folder node IDs.
        { -421969036, "F:" },
        { -421969025, "D:" },
    };

    public static string ml(int key) => Strings[key];

    public static string Get(int key) => Strings[key];
}
