using System;
using System.Collections.Generic;
using System.Windows;

namespace JalvaDor.UI.Windows.Files.FileSystem {
   /// <summary>
   /// Represents an object that holds the user action information for a dragging event.
   /// </summary>
   [Serializable]
   internal sealed class FilesDragAndDropData : IDisposable {
      /// <summary>
      /// This instance identifier
      /// </summary>
      private Guid _Identifier;

      /// <summary>
      /// Holds the text associated with the drag'n'drop operation
      /// </summary>
      private string _DragEventOriginProviderID;

      /// <summary>
      /// The set of paths that were dragged into the explorer
      /// </summary>
      private string[] _Paths;

      /// <summary>
      /// The set of container paths and estimated sizes - if known - that were dragged into the module / adapter
      /// </summary>
      private IDictionary<string, long?> _Files;
      
      /// <summary>
      /// Holds the target path of this action.
      /// </summary>
      private string _TargetContainerAbsolutePath;

      /// <summary>
      /// Gets the allowed effects of this drag&amp;drop operation
      /// </summary>
      private DragDropEffects? _Effects;

      /// <summary>
      /// Holds the virtual directory scope for this drag and drop operation.
      /// </summary>
      [NonSerialized]
      private VirtualDirectoryScope _DataObject;

      /// <summary>
      /// Creates a new <see cref="FilesDragAndDropData"/> serializable instance
      /// </summary>
      public FilesDragAndDropData() {
      }

      /// <summary>
      /// Creates a new <see cref="FilesDragAndDropData"/> instance
      /// </summary>
      public FilesDragAndDropData( VirtualDirectoryScope dataObject ) {
         this._DataObject = dataObject;
      }

      /// <summary>
      /// Accesses <see cref="_Identifier"/>
      /// </summary>
      public Guid GetId() {
         return this._Identifier;
      }

      /// <summary>
      /// Accesses <see cref="_Identifier"/>
      /// </summary>
      public void SetId( Guid value ) {
         this._Identifier = value;
      }

      /// <summary>
      /// Accesses <see cref="_DragEventOriginProviderID"/>
      /// </summary>
      public string GetText() {
         return this._DragEventOriginProviderID;
      }

      /// <summary>
      /// Accesses <see cref="_DragEventOriginProviderID"/>
      /// </summary>
      public void SetText( string value ) {
         this._DragEventOriginProviderID = value;
      }

      /// <summary>
      /// Accesses <see cref="_Paths"/>
      /// </summary>
      public string[] GetFiles() {
         return this._Paths;
      }

      /// <summary>
      /// Accesses <see cref="_Paths"/>.
      /// </summary>
      public void SetFiles( string[] value ) {
         this._Paths = value;
      }

      /// <summary>
      /// Accesses <see cref="_Files"/>.
      /// </summary>
      public IDictionary<string, long?> GetFileSizes() {
         return this._Files;
      }

      /// <summary>
      /// Sets <see cref="_Files"/>.
      /// </summary>
      public void SetFileSizes( IDictionary<string, long?> value ) {
         this._Files = value;
      }

      /// <summary>
      /// Accesses <see cref="_TargetContainerAbsolutePath"/>.
      /// </summary>
      public string GetTargetPath() {
         return this._TargetContainerAbsolutePath;
      }

      /// <summary>
      /// Sets <see cref="_TargetContainerAbsolutePath"/>.
      /// </summary>
      public void SetTargetPath( string value ) {
         this._TargetContainerAbsolutePath = value;
      }

      /// <summary>
      /// Accesses <see cref="_Effects"/>.
      /// </summary>
      public DragDropEffects? GetAllowedEffects() {
         return this._Effects;
      }

      /// <summary>
      /// Sets <see cref="_Effects"/>.
      /// </summary>
      public void SetAllowedEffects( DragDropEffects? value ) {
         this._Effects = value;
      }
      
      /// <summary>
      /// Gets <see cref="_DataObject"/>.
      /// </summary>
      public VirtualDirectoryScope GetDataObject() {
         return this._DataObject;
      }

      /// <summary>
      /// Disposes this instance
      /// </summary>
      public void Dispose() {
         if ( this._DataObject != null ) {
            this._DataObject.Dispose();
            this._DataObject = null;
         }
      }
   }
}
