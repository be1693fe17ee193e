// Missing from the first commit: written from its callers.
using System;
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection
{
    public class EditOrCreateCloudConnectionUIParameters
    {
        public IProject Project { get; set; }
        public ISolutionFolder Parent { get; set; }
        public object DialogOwner { get; set; }
    }
}

namespace JalvaDor.Contracts.Cloud.Explorer
{
    public class CloudExplorerSelectedNodeChangedEventArgs : EventArgs
    {
    }

    public class CloudExplorerProvideNodeContextMenuEventArgs : EventArgs
    {
        public ICloudExplorerNode Node { get; set; }
        public MenuItemGroup[] ContextMenuItemGroups { get; set; }
    }
}

namespace JalvaDor.Contracts.Cloud.Connection.Testing
{
    public class CloudConnectionTestingParameters
    {
        public IProject Project { get; set; }
        public object UIOwner { get; set; }
        public IConnectionService ConnectionService { get; set; }
    }

    public class CloudConnectionTestingResult
    {
        public CloudConnectionTestingStopReason StopReason { get; set; }
        public string Message { get; set; }
    }
}

namespace JalvaDor.Contracts.Cloud.Provider
{
    public class CloudConnectionImportParameters
    {
        public object DataObject { get; set; }
        public ISolutionFolder Parent { get; set; }
        public string CloudTypeID { get; set; }
        public ISolutionItem Item { get; set; }
    }

    public class CloudConnectionImportFromFileParameters
    {
        public string FilePath { get; set; }
        public ISolutionFolder Parent { get; set; }
        public string CloudTypeID { get; set; }
        public ISolutionItem Item { get; set; }
    }
}
