// Missing from the first commit: the keys under which the shell's sync UI (018 WorkspaceSyncUIService) describes the
// shared-directory sync service: the caption and image of the folder chosen, and its failover level.
namespace JalvaDor.Contracts.Workspace.Sync.UI
{
    public static class SDSServiceUIProperties
    {
        public const string SelectedFolderCaption = "SelectedFolderCaption";
        public const string SelectedFolderImage = "SelectedFolderImage";
        public const string FailoverLevel = "FailoverLevel";
    }
}
