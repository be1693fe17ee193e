using System;
using JalvaDor.Contracts.Cloud.Explorer;

namespace JalvaDor.UI.Windows.Cloud.CloudExplorer {
   /// <summary>
   /// Provides event arguments for a node drag over event.
   /// </summary>
   public class CloudExplorerNodeDragOverEventArgs : EventArgs {
      /// <summary>
      /// Creates a new <see cref="CloudExplorerNodeDragOverEventArgs"/> instance.
      /// </summary>
      /// <param name="draggedNodeID">The identifier of the node being dragged.</param>
      ///  <param name="underlyingNodeID">The identifier of the node underneath the cursor.</param>
      /// <param name="modifierKeys">A string representing the state of the modifier keys.</param>
      public CloudExplorerNodeDragOverEventArgs( string draggedNodeID, string underlyingNodeID, string modifierKeys ) {
         this.DraggedNodeID = draggedNodeID;
         this.UnderlyingNodeID = underlyingNodeID;
         this.ModifierKeys = modifierKeys;
      }

      /// <summary>
      /// Gets the identifier of the node being dragged.
      /// </summary>
      public string DraggedNodeID { get; }

      /// <summary>
      /// Gets the identifier of the node underneath the cursor.
      /// </summary>
      public string UnderlyingNodeID { get; }

      /// <summary>
      /// Gets a string representing the state of the modifier keys for the drag over process.
      /// </summary>
      public string ModifierKeys { get; }

      /// <summary>
      /// Gets or sets a value indicating whether the event has been handled.
      /// </summary>
      public bool Handled { get; set; }

      /// <summary>
      /// Gets or sets the action that will be taken if the user performs a drag drop operation.
      /// </summary>
      public CloudExplorerNodeDragEffect DragEffect { get; set; }

      /// <summary>
      /// Gets or sets the identifier of the sibling node that should be used to display the insert marker in the user interface (e.g. a horizontal
      /// line between two nodes).
      /// </summary>
      public string InsertMarkerNodeID { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the insert marker can be displayed before the node reported by <see cref="InsertMarkerNodeID"/>.
      /// </summary>
      public bool CanDisplayInsertMarkerBefore { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the insert marker can be displayed after the node reported by <see cref="InsertMarkerNodeID"/>.
      /// </summary>
      public bool CanDisplayInsertMarkerAfter { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the operation is useless (that is, it won't change the hierarchy of the tree), in which case the user
      /// interface will typically not attempt to display visual clues that suggest a user of an ongoing drag-drop operation.
      /// </summary>
      public bool IsUseless { get; set; }
   }
}
