// Missing from the first commit: the other half of PropertiesServiceProvider (Windows.cs): loading the nodes, the
// name's check and its change (a rename through the provider's Move, announced as the rename command announces it),
// the type titles (named as the local disk's are), the size rule.
using System;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.PropertyEditor;

internal sealed partial class PropertiesServiceProvider
{
    [System.ComponentModel.Composition.Import]
    private IFileSystemMonitoringService monitoringService;

    private void OnValidateNameValue(object sender, ValidatePropertyValueEventArgs e)
    {
        var item = (PropertyItem)sender;
        var paths = (string[])item.Tag;
        var provider = this.fileSystemService.GetProvider(this.GetProject());
        var contextInfo = this.fileSystemService.GetContextInfoProvider(this.GetProject());
        e.IsValid = contextInfo.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
        {
            ParentID = provider.GetParentNodeID(paths[0]),
            NodeType = provider.GetNodeByID(paths[0], FileSystemNodeProperties.Type).NodeType,
            NodeName = e.NewValue as string
        }) == null;
    }

    private static bool IsSizeApplicable(IFileSystemNode node)
    {
        return node.NodeType != FileSystemNodeType.Container;
    }

    private static string GetTypeTitleKey(string typeTitle)
    {
        return typeTitle;
    }

    private sealed partial class LoadContext
    {
        public IFileSystemNode[] LoadNodes()
        {
            return this.Paths.Select(id => this.Provider.GetNodeByID(id, FileSystemNodeProperties.Default)).ToArray();
        }

        public void OnNameValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            var sourceID = this.Paths[0];
            var node = this.Provider.GetNodeByID(sourceID, FileSystemNodeProperties.Default);
            var parentPath = this.Provider.GetNodeByID(this.Provider.GetParentNodeID(sourceID), FileSystemNodeProperties.Path).Path;
            var targetID = this.Provider.GetNodeIDFromPath(this.Provider.GetAbsolutePathFromRelativePath(parentPath, (string)e.NewValue), node.NodeType);
            this.Provider.Move(sourceID, targetID);
            this.Owner.monitoringService.RaiseFileSystemNodeChangeEvent(new FileSystemNodeChangedEventArgs { ChangeType = FileSystemNodeChangeType.Renamed, Project = this.Owner.GetProject(), OldFileNodeID = sourceID, FileNodeID = targetID });
        }

        public string GetTypeTitle(string id)
        {
            var node = this.Provider.GetNodeByID(id, FileSystemNodeProperties.Default);
            if (node.NodeType == FileSystemNodeType.Container)
            {
                return "File folder";
            }
            string extension = System.IO.Path.GetExtension(node.Name).TrimStart('.');
            return extension.Length == 0 ? "File" : extension.ToUpperInvariant() + " File";
        }
    }
}
