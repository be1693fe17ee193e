// 008's string table, lost to the obfuscator: keyed as the calls are, each text inferred from its call site.
using System.Collections.Generic;

internal static class ResourceStrings
{
    static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        // data protection (DataProtectionService): 4-character scope prefixes, messages
        { 461341718, "The protected string has an unknown format." },
        { 461341771, "USR:" },
        { 461341791, "The value cannot be null." },
        { 461341802, "The data protection scope is not supported." },
        { 461341808, "MCH:" },
        { 461341821, "ALL:" },
        { 461342106, "No data protection provider supports the requested scope." },

        // workspace (WorkspaceManager)
        { 461342766, "Without a password the workspace is stored unencrypted, here and in the synced folder. Turn off the password?" },
        { 461342784, "Synchronizing the workspace..." },
        { 461342824, "Without a password the workspace is stored unencrypted. Turn off the password?" },
        { 461342993, "Workspace." },
        { 461343006, "Sync.UploadToken" },
        { 461343032, "Sync.ReplaceToken" },
        { 461343069, "Workspace.SyncProviderID" },
        { 461343103, "Workspace.jdws" },
        { 461343150, "Workspace Sync" },
        { 461343160, "DisplayName" },
        { 461343193, "The sync conflict resolution is not supported." },
        { 461343215, "Workspace.plist" },
        { 461343514, "Enter the current password of the workspace and its new password." },
        { 461343563, "Enter a password to encrypt the workspace." },
        { 461343880, "Sync.OriginatorID" },
        { 461343911, "Sync.UpdateTimeUtc" },
        { 461343935, "N" },
        { 461343979, "Workspace" },
        { 461344000, "RecentConnections.txt" },
        { 461344123, "RecentConnections" },
        { 461344267, "The workspace will be synced without a password. Continue without a password?" },
        { 461344363, "Workspace Sync" },
        { 461344392, "SolutionStamp" },
        { 461344416, "Workspace Password" },
        { 461344457, "Stop syncing the workspace? The copy in the synced folder is kept." },
        { 461344616, "Sync.Stamp" },
        { 461344673, "The workspace is not protected by a password. Set a password before it is synced?" },

        // solution file (CloudConnectionStore, ProjectService)
        { 461344818, "http://schemas.jalvador.com/workspace" },
        { 461344869, "7B1E3A52-0C4D-4F6B-9A28-5D3E1C7F0A11" },
        { 461344893, "D" },
        { 461344904, "MinimumVersion" },
        { 461344926, "Version" },
        { 461344931, "ID" },
        { 461344938, "Items" },
        { 461344988, "Connections.xml" },
        { 461345005, "Workspace" },
        { 461345014, "Settings.xml" },
        { 461345294, "JalvaDor.Ftp.Project" },
        { 461345355, "ConnectionString" },
        { 461345365, "Description" },
        { 461345404, "=" },
        { 461345454, "RecentConnections.MaxCount" },
        { 461345461, "Password" },
        { 461345499, "JalvaDor.Ftps.Project" },
        { 461345504, "JalvaDor.Sftp.Project" },
        { 461345542, "Store" },
        { 461345556, "LegacyXmlSettings" },
        { 461345571, "A setting has no '=' sign." },
        { 461345585, "Connection" },
        { 461345605, "Name" },
        { 461345627, "Project" },
        { 461345638, "JalvaDor.ProjectType" },
        { 461345650, "Properties" },
        { 461345685, "The setting string is empty." },
        { 461345724, "Description" },
        { 461345778, "The setting '{0}' is given twice." },

        // recent locations
        { 461347315, "." },
        { 461350984, "Files" },
        { 461351028, "|" },
        { 461351036, "RecentLocations" },

        // password manager, solution, strength
        { 461350680, "The key cannot be null or empty." },
        { 461350714, "Cloud/PasswordManager" },
        { 461350769, "The password cannot be empty." },
        { 461350786, "password" },
        { 461350799, "parameters" },
        { 461350855, "Passwords.plist" },
        { 461350861, "abcdefghijklmnopqrstuvwxyz" },
        { 461350883, "01234567890" },
        { 461351748, "" },
        { 461351799, ":" },

        // providers (Service.cs)
        { 461350520, "No tables context information provider for connection " },
        { 461350836, "No tables provider for connection " },
        { 461351320, "No file system context information provider for connection " },
        { 461351387, "No file system provider for connection " },

        // property editor sessions (DebouncedEditorLoader)
        { 461349253, "{0}:{1}:" },
        { 461349271, "{0}:{1}:{2}" },

        // file operations
        { 461352439, "No file operation agent can perform this operation." },
        { 461353103, "prepAgent" },
        { 461353140, "No file list builder can prepare this operation." },
        { 461353552, "UseOperationGrouping" }, // the grouping switch, as PropertyKeys.UseOperationGrouping
        { 461353730, "Rename.ConfirmationThreshold" },
        { 461353770, "Do you want to rename all the selected " },
        { 461353887, "Rename.StrongNameResolution" },
        { 461353899, ".tmp" },
        { 461353913, "~rename-" },
        { 461353946, "?" },

        // serialized fields (LabelCountPair)
        { 461361156, "count" },
        { 461361183, "label" },
        { 461361204, "tag" },

        // XML resources embedded in the assembly (EmbeddedResourceResolver): resources:///<name>
        { 461350957, "JalvaDor.Core." },
        { 461350962, ".." },
        { 461350969, "resources:///" },
        { 461351129, "The embedded resource '{0}' was not found." },
    };

    public static string GetResourceText(int id) => Texts[id];
}
