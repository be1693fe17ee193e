/*
 * Turns a FileBulkOperationType value into a display string read from the application's string
 * resources, through three separate lookups: a title, a description and a short name. The class
 * holds no state, so its methods may be called in any order and on a shared instance, and it is
 * exported for composition so other parts can import it. Each lookup is its own switch, so the
 * values each one covers differ.
 */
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
         // Starting from null means any value without a case falls through the switch and the
         // method returns null, so callers must handle a missing title.
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationGerundDelete;
               break;

            case FileBulkOperationType.Copy:
               result = Resources.Strings.FileBulkOperationGerundCopy;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationGerundMove;
               break;

            // Rename and CreateDirectory get a title here but have no description or short name.
            case FileBulkOperationType.Rename:
               result = Resources.Strings.FileBulkOperationGerundRename;
               break;

            case FileBulkOperationType.CreateDirectory:
               result = Resources.Strings.FileBulkOperationGerundCreateDirectory;
               break;
         }

         return result;
      }

      /// <summary>
      /// Returns the description of the bulk operation.
      /// </summary>
      public string GetDescription( FileBulkOperationType value ) {
         // Only Delete, Copy and Move map to text; for example,
         // GetDescription(FileBulkOperationType.Rename) matches no case and returns null.
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationDelete;
               break;

            case FileBulkOperationType.Copy:
               result = Resources.Strings.FileBulkOperationCopy;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationMove;
               break;
         }

         return result;
      }

      /// <summary>
      /// Returns the short name of the bulk operation.
      /// </summary>
      public string GetShortName( FileBulkOperationType value ) {
         // Covers the same three values as GetDescription, each with its own resource string, so
         // Rename and CreateDirectory also return null here.
         string result = null;

         switch ( value ) {
            case FileBulkOperationType.Delete:
               result = Resources.Strings.FileBulkOperationPastDelete;
               break;

            case FileBulkOperationType.Copy:
               result = Resources.Strings.FileBulkOperationPastCopy;
               break;

            case FileBulkOperationType.Move:
               result = Resources.Strings.FileBulkOperationPastMove;
               break;
         }

         return result;
      }
   }
}
