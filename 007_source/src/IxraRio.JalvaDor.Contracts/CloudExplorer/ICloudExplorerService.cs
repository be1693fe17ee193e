/*
 * Central explorer contract: node providers are added and removed, the selected node id can be
 * read or set, and nodes are refreshed or looked up by id. Listeners receive events for selection
 * changes, node activation, context menu requests, and drag start, drag over and drop.
 */
using System;

namespace JalvaDor.Contracts.CloudExplorer
{
    public interface ICloudExplorerService
    {
        void Initialize();
        void AddNodeProvider(ICloudExplorerNodeProvider provider);
        void RemoveNodeProvider(ICloudExplorerNodeProvider provider);
        event EventHandler<CloudExplorerSelectedNodeChangedEventArgs> SelectedNodeChanged;
        event EventHandler<CloudExplorerNodeActivatedEventArgs> NodeActivated;
        String SelectedNodeId { get; set; }
        void RefreshNode(String nodeId);
        ICloudExplorerNode GetNodeById(String id);
        event EventHandler<ProvideCloudExplorerNodeContextMenuEventArgs> ProvideNodeContextMenu;
        event EventHandler<CloudExplorerNodeDragStartEventArgs> NodeDragStart;
        event EventHandler<CloudExplorerNodeDragOverEventArgs> NodeDragOver;
        event EventHandler<CloudExplorerNodeDragDropEventArgs> NodeDragDrop;
        void BringUiToFront();
    }
}
