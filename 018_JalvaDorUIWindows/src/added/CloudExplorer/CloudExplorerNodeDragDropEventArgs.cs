// Missing from the first commit: written from its caller (WorkspaceExplorerController.OnNodeDragDrop), after CloudExplorerNodeDragOverEventArgs.
using System;

namespace JalvaDor.UI.Windows.Cloud.CloudExplorer {
   /// <summary>
   /// Provides event arguments for a node drag drop event.
   /// </summary>
   public class CloudExplorerNodeDragDropEventArgs : EventArgs {
      /// <summary>
      /// Creates a new <see cref="CloudExplorerNodeDragDropEventArgs"/> instance.
      /// </summary>
      /// <param name="draggedNodeID">The identifier of the node being dropped.</param>
      /// <param name="underlyingNodeID">The identifier of the node underneath the cursor.</param>
      /// <param name="mouseRelativePosition">Where the cursor is on the underlying node.</param>
      public CloudExplorerNodeDragDropEventArgs( string draggedNodeID, string underlyingNodeID, DragDropMouseRelativePosition mouseRelativePosition ) {
         this.DraggedNodeID = draggedNodeID;
         this.UnderlyingNodeID = underlyingNodeID;
         this.MouseRelativePosition = mouseRelativePosition;
      }

      /// <summary>
      /// Gets the identifier of the node being dropped.
      /// </summary>
      public string DraggedNodeID { get; }

      /// <summary>
      /// Gets the identifier of the node underneath the cursor.
      /// </summary>
      public string UnderlyingNodeID { get; }

      /// <summary>
      /// Gets where the cursor is on the underlying node.
      /// </summary>
      public DragDropMouseRelativePosition MouseRelativePosition { get; }
   }
}
