using System;
using JalvaDor.Contracts.Cloud.Explorer;

namespace JalvaDor.UI.Windows.Cloud.CloudExplorer {
   /// <summary>
   /// Provides event arguments for a node drag start event.
   /// </summary>
   public class CloudExplorerNodeDragStartEventArgs : EventArgs {
      /// <summary>
      /// Creates a new <see cref="CloudExplorerNodeDragStartEventArgs"/> instance.
      /// </summary>
      /// <param name="nodeID">The identifier of the node that will be dragged.</param>
      public CloudExplorerNodeDragStartEventArgs( string nodeID ) {
         this.NodeID = nodeID;
      }

      /// <summary>
      /// Gets the identifier of the node that will be dragged.
      /// </summary>
      public string NodeID { get; }

      /// <summary>
      /// Gets or sets a value indicating whether dragging can start.
      /// </summary>
      public bool Handled { get; set; }

      /// <summary>
      /// Gets or sets the allowed drag drop effects (i.e. the way the UI for the source control of the drag & drop operation indicates the drop behavior to the user).
      /// </summary>
      public CloudExplorerNodeDragEffect DragEffect { get; set; }
   }
}
