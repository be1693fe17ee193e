using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using Resources = JalvaDor.UI.Windows.Resources;

namespace App.Shell {
   /// <summary>
   /// Provides display texts for the <see cref="FileBulkOperationType"/> object type.
   /// </summary>
   [Export]
   internal sealed class BulkOperationLabels {
      /// <summary>
      /// Creates a new <see cref="BulkOperationLabels"/> instance.
      /// </summary>
      public BulkOperationLabels() {
      }

      /// <summary>
      /// Returns the title of the bulk operation.
      /// </summary>
      public string GetTitle( FileBulkOperationType value ) {
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationGerundDelete;
               break;

            case FileBulkOperationType.Download:
               result = Resources.Strings.FileBulkOperationGerundDownload;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationGerundMove;
               break;

            case FileBulkOperationType.Upload:
               result = Resources.Strings.FileBulkOperationGerundUpload;
               break;
         }

         return result;
      }

      /// <summary>
      /// Returns the description of the bulk operation.
      /// </summary>
      public string GetDescription( FileBulkOperationType value ) {
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationDelete;
               break;

            case FileBulkOperationType.Download:
               result = Resources.Strings.FileBulkOperationDownload;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationMove;
               break;

            case FileBulkOperationType.Upload:
               result = Resources.Strings.FileBulkOperationUpload;
               break;
         }

         return result;
      }

      /// <summary>
      /// Returns the short name of the bulk operation.
      /// </summary>
      public string GetShortName( FileBulkOperationType value ) {
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationPastDelete;
               break;

            case FileBulkOperationType.Download:
               result = Resources.Strings.FileBulkOperationPastDownload;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationPastMove;
               break;

            case FileBulkOperationType.Upload:
               result = Resources.Strings.FileBulkOperationPastUpload;
               break;
         }

         return result;
      }
   }
}
