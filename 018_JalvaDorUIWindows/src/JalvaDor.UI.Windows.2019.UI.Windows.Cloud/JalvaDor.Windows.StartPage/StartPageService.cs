using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.RecentConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.StartPage;
using JalvaDor.Contracts.Shell.ToolWindows;
using Dialogs;
using Resources = JalvaDor.UI.Windows.Resources;

namespace App.Shell {
   /// <summary>
   /// Provides an <see cref="IStartPageService" /> instance.
   /// </summary>
   [Export( typeof( IStartPageService ) )]
   internal sealed class StartPageService : IStartPageService, IToolWindow {
      /// <summary>
      /// Holds the user interface of the start page.
      /// </summary>
      private RecentConnectionsPanel _UI;

      /// <summary>
      /// Gets or sets the <see cref="IComponentCompositionService"/> instance.
      /// </summary>
      [Import]
      private IComponentCompositionService _CompositionService;

      /// <summary>
      /// Gets or sets the <see cref="IToolWindowsService"/> instance for creating <see cref="IToolWindow"/> instances.
      /// </summary>
      [Import]
      private IToolWindowsService _ToolWindowsService;

      /// <summary>
      /// Gets or sets the <see cref="IRecentConnectionsService"/> instance, which lists the connections the start page offers.
      /// </summary>
      [Import]
      private IRecentConnectionsService _RecentConnectionsService;

      /// <summary>
      /// Holds preferred positioning for this instance.
      /// </summary>
      private ToolWindowPositioningInfo _InitialPositioningInfo = new ToolWindowPositioningInfo { DockLocation = ToolWindowDockLocation.LeftTop };

      /// <summary>
      /// Creates a new <see cref="StartPageService"/> instance.
      /// </summary>
      public StartPageService() {
      }

      /// <inheritdoc/>
      public void Initialize() {
         this._ToolWindowsService.ToolWindowCloseRequested += this.OnToolWindowsService_ToolWindowCloseRequested;
         this._ToolWindowsService.ToolWindowActivated += this.OnToolWindowsService_ToolWindowActivated;
      }

      /// <summary>
      /// Occurs when a tool window is activated: a connection's service window makes its node a recent connection
      /// (windows of no connection carry no provider ID, which the service ignores).
      /// </summary>
      private void OnToolWindowsService_ToolWindowActivated( object sender, ToolWindowActivatedEventArgs e ) {
         this._RecentConnectionsService.AddConnection( new RecentConnectionDescriptor( e.ProviderID, e.ServiceID ) );
      }

      /// <summary>
      /// Occurs when the user wants to close this tool window by clicking on the tool window's close button.
      /// </summary>
      private void OnToolWindowsService_ToolWindowCloseRequested( object sender, ToolWindowCloseRequestedEventArgs e ) {
         if ( e.ToolWindowID == this.ID )
            this._ToolWindowsService.RemoveToolWindow( this.ID );
      }

      /// <inheritdoc/>
      public void ShowStartPage() {
         if ( !this._ToolWindowsService.IsToolWindowAdded( this.ID ) )
            this._ToolWindowsService.AddToolWindow( this );

         this._ToolWindowsService.MakeToolWindowVisible( this.ID );
      }

      /// <inheritdoc/>
      public string ID => Resources.Strings.StartPageServiceToolWindowsServiceID;

      string IToolWindow.ProviderID => null;

      string IToolWindow.ServiceID => null;

      /// <inheritdoc/>
      public string Header => Resources.Strings.StartPageHeader;

      string IToolWindow.Title => this.Header;

      object IToolWindow.Image => null;

      /// <inheritdoc/>
      public object UI {
         get {
            if ( this._UI == null ) {
               this._UI = new RecentConnectionsPanel();

               this._CompositionService.SatisfyImportsOnce( this._UI );
            }

            return this._UI;
         }
      }
      /// <inheritdoc/>
      public ToolWindowPositioningInfo InitialPositioningInfo => this._InitialPositioningInfo;

      /// <summary>
      /// Occurs when the main menu is being initialized.
      /// </summary>
      public void RegisterMenuItems( IMainMenuService mainMenuService ) {
         MenuItemCommand showStartPageCommand = new MenuItemCommand { Text = Resources.Strings.StartPageShowStartPage };
         showStartPageCommand.Executed += this.OnShowStartPage_Executed;

         MenuItemGroup group = new MenuItemGroup () {
            Priority = 10,
            ItemCommands = new MenuItemCommand[] { showStartPageCommand },
         };

         mainMenuService.AddMenuItemGroup( StandardMainMenuPartIDs.View, group );
      }

      /// <summary>
      /// Occurs when the user initiates a ShowStartPage command.
      /// </summary>
      private void OnShowStartPage_Executed( object sender, MenuItemCommandExecutedEventArgs e ) {
         this.ShowStartPage();
      }
   }
}
