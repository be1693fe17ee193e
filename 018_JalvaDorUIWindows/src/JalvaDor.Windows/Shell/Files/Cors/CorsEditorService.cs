using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Shell;
using Dialogs;

namespace App.Shell {
   /// <summary>
   /// Provides an implementation of the <see cref="ICorsEditorService"/> contract, that displays a UI for editing
   /// storage services' CORS configuration.
   /// </summary>
   [Export( typeof( ICorsEditorService ) )]
   internal sealed class CorsEditorService : ICorsEditorService {
      /// <summary>
      /// Holds the component composition service that is responsible for UI injection.
      /// </summary>
      [Import]
      private IComponentCompositionService _ComponentCompositionService;

      /// <summary>
      /// Holds the shell service responsible for displaying the UI.
      /// </summary>
      [Import]
      private IShellService _ShellService;

      /// <summary>
      /// Creates a new <see cref="CorsEditorService"/> instance.
      /// </summary>
      public CorsEditorService() {
      }

      /// <inheritdoc/>
      public bool ShowEditorUI( CorsConfiguration configuration, string serviceID, int? initialTabIndex = null ) {
         CorsEditorWindow window = new CorsEditorWindow( configuration, serviceID, initialTabIndex );

         this._ComponentCompositionService.SatisfyImportsOnce( window );

         bool? display = this._ShellService.ShowModalDialog( new ShowDialogParameters {
            Dialog = window
         } );

         return display ?? false;
      }
   }
}
