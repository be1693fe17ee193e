// Missing from the first commit: written from their implementers (018 ToolWindowsService, the IToolWindow parts) and callers.
using System;

namespace JalvaDor.Contracts.Shell.ToolWindows
{
    /// <summary>A window docked in the shell (a document or a side panel).</summary>
    public interface IToolWindow
    {
        string ID { get; }
        string ProviderID { get; }
        string ServiceID { get; }
        string Title { get; }
        string Header { get; }
        object Image { get; }
        object UI { get; }
        ToolWindowPositioningInfo InitialPositioningInfo { get; }
    }

    /// <summary>The tool windows of the shell.</summary>
    public interface IToolWindowsService
    {
        event EventHandler<ToolWindowCloseRequestedEventArgs> ToolWindowCloseRequested;
        event EventHandler<ToolWindowActivatedEventArgs> ToolWindowActivated;
        event EventHandler<ToolWindowCopyRequestedEventArgs> ToolWindowCopyRequested;
        void Initialize();
        void AddToolWindow(IToolWindow toolWindow);
        void RemoveToolWindow(string id);
        IToolWindow GetToolWindowByID(string id);
        bool TryGetToolWindowByID(string id, out IToolWindow toolWindow);
        bool IsToolWindowAdded(string id);
        void MakeToolWindowVisible(string id);
        ToolWindowPositioningInfo GetToolWindowPositioning(string id);
        void SetToolWindowPositioning(string id, ToolWindowPositioningInfo positioning);
        void RefreshToolWindow(string id);
        void RaiseToolWindowCopyRequested(ToolWindowCopyRequestedEventArgs args);
    }

    public class ToolWindowCloseRequestedEventArgs : EventArgs
    {
        public string ToolWindowID { get; set; }
    }

    public class ToolWindowActivatedEventArgs : EventArgs
    {
        public string ID { get; set; }
        public string ProviderID { get; set; }
        public string ServiceID { get; set; }
        public bool JustShown { get; set; }
    }
}
