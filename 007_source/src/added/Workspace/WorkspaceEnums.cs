// Missing from the first commit: written from its callers.
namespace JalvaDor.Contracts.Workspace
{
    public enum WorkspaceLoadingContext { Startup, Opening, Import, AttemptingSyncOpen, AttemptingSyncOverwrite, DiffMerge }
}

namespace JalvaDor.Contracts.Workspace.Sync
{
    public enum WorkspaceSyncConflictResolution { UseLocal, UseRemote, Merge }

    public enum WorkspaceSyncConflictType { Save, LocalAndRemoteChanges }
}

namespace JalvaDor.Contracts.Workspace.UI
{
    public enum WorkspacePasswordProvidingCancelledResolution { Cancel, Retry, TryAgain, CreateNew, Ignore, Skip, SkipAll, Unlock, MarkForRemoval }
}
