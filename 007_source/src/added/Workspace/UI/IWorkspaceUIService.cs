// Missing from the first commit: written from its implementer (018 WorkspaceExplorerController) and callers.
using System;

namespace JalvaDor.Contracts.Workspace.UI
{
    /// <summary>The workspace explorer and the workspace dialogs.</summary>
    public interface IWorkspaceUIService
    {
        event EventHandler<WorkspaceItemChangeEventArgs> ItemNameChanged;
        event EventHandler<WorkspaceItemChangeEventArgs> ItemPositionChanged;
        event EventHandler ItemsRefreshed;
        void Initialize();
        void ShowSaveUI();
        void ShowAddNewProjectUI();
        bool ShowWorkspacePasswordProvidingUI(WorkspacePasswordProvidingUIParameters uiParameters);
        void ShowWorkspacePasswordProvidingCancelledUI(WorkspacePasswordProvidingCancelledUIParameters uiParameters);
    }
}
