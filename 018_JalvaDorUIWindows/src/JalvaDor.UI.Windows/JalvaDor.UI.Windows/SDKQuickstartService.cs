using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Shell.StartPage;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.UI.Windows.Utilities.Input;


namespace App.Shell
{
	[
		Export(typeof(IShellService)),
		Export,
		Export(typeof(IMainMenuItemsProvider))
	]
	internal sealed partial class ShellHost : IShellService, IMainMenuItemsProvider, IDisposable
	{
		#region Construction

		/// <summary>
		///     Constructor.
		/// </summary>
		public ShellHost()
		{
		}

		#endregion


		#region Implementation

		#region IShellService

		/// <summary>
		/// Order matters. The WinForms settings must run before any WinForms window exists, because
		/// SetCompatibleTextRenderingDefault throws once one has been created. The main window must
		/// exist before its events are hooked and the menu is built.
		/// </summary>
		public void Initialize()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			WindowsFormsHost.EnableWindowsFormsInterop();

			// Resolving the window here makes GetMainWindow non-null, which Run, IsUIThread,
			// Invoke and FrameUpdated all depend on.
			SetMainWindow(compositionService.Resolve<ShellWindow>());

			// Attach to WPF main window Loaded event so we can grab the HWND:
			GetMainWindow().Loaded += OnMainWindowLoaded;
			GetMainWindow().ContentRendered += OnFirstContentRendered;

			// initialize the main menu
			mainMenuService.Initialize(GetMainWindow());

			// populate the main menu
			PopulateAllMainMenus();

			// With OnExplicitShutdown, closing the main window does not end Run. Here only
			// RevokeApplicationLifetime calls Shutdown, when the count returns to zero.
			application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
			MergeResourceDictionaries(application);

			// expose the composition service through the application properties
			application.Properties[ResourceStrings.GetString(1711088266)] = compositionService;

			// These are static events, so Dispose must remove both handlers or the static lists
			// keep this instance alive.
			ComponentDispatcher.ThreadIdle += OnThreadIdle;
			System.Windows.Media.CompositionTarget.Rendering += OnRendering;
		}

		public void AcquireApplicationLifetime()
		{
			// Every Acquire must be paired with one Revoke, since shutdown fires only on the exact
			// transition to zero.
			++lifetimeCount;
		}

		public void RevokeApplicationLifetime()
		{
			--lifetimeCount;
			if (lifetimeCount == 0 && application != null)
			{
				application.Shutdown();
			}
		}

		/// <summary>
		/// The HWND exists only once Loaded fires, so the window procedure hook is installed here.
		/// Detaching makes it run once. isLoaded lets DialogOwner return the window from now on.
		/// </summary>
		private void OnMainWindowLoaded(object sender, RoutedEventArgs e)
		{
			isLoaded = true;

			// detach from Loaded event
			GetMainWindow().Loaded -= OnMainWindowLoaded;

			// hook the window procedure
			((HwndSource)PresentationSource.FromVisual(GetMainWindow()))
				.AddHook(FilterWindowMessage);
		}

		/// <summary>
		/// The listed messages arrive constantly and do not signal a state change. Any other
		/// message marks idle work, so the next ThreadIdle raises Idle. handled is left untouched
		/// and zero is returned, so WPF still processes every message.
		/// </summary>
		private IntPtr FilterWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			const int WM_PAINT = 0x000F;
			const int WM_SETCURSOR = 0x0020;
			const int WM_CANCELJOURNAL = 0x004B;
			const int WM_NCHITTEST = 0x0084;
			const int WM_NCPAINT = 0x0085;
			const int WM_NCMOUSEMOVE = 0x00A0;
			const int WM_SYSTIMER = 0x0118;
			const int WM_MOUSEMOVE = 0x0200;

			switch (msg)
			{
				case WM_PAINT:
				case WM_SETCURSOR:
				case WM_CANCELJOURNAL:
				case WM_NCHITTEST:
				case WM_NCPAINT:
				case WM_NCMOUSEMOVE:
				case WM_SYSTIMER:
				case WM_MOUSEMOVE:
					break;
				default:
					pendingIdleWork = true;
					break;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// A burst of messages collapses into one Idle request per idle period. RaiseIdleLimited
		/// only schedules, and further calls are dropped while one is pending.
		/// </summary>
		private void OnThreadIdle(object sender, EventArgs e)
		{
			if (pendingIdleWork)
			{
				RaiseIdleLimited();
				pendingIdleWork = false;
			}
		}

		private void PopulateAllMainMenus()
		{
			// This class is itself exported as IMainMenuItemsProvider, so its own PopulateMainMenu
			// runs here too.
			foreach (var provider in compositionService.ResolveAll<IMainMenuItemsProvider>())
			{
				provider.PopulateMainMenu((IMainMenuService)mainMenuService);
			}
		}

		/// <summary>
		/// Throws if Initialize has not run. This blocks until application shutdown, and the
		/// listening services are shut down only after the loop ends.
		/// </summary>
		public int Run()
		{
			if (GetMainWindow() == null || application == null)
			{
				throw new InvalidOperationException();
			}

			int retVal = application.Run(GetMainWindow());
			WindowListeningService.Shutdown();
			InputListeningService.Shutdown();
			return retVal;
		}

		private void MergeResourceDictionaries(Application wpfApp)
		{
			var resources = new ResourceDictionary { Source = new Uri(ResourceStrings.GetString(1711095507), UriKind.Absolute) };
			// Clearing first keeps repeated calls from stacking duplicate dictionaries.
			wpfApp.Resources.MergedDictionaries.Clear();
			wpfApp.Resources.MergedDictionaries.Add(resources);
		}

		public ShellWindow GetMainWindow()
		{
			return mainWindow;
		}

		private void SetMainWindow(ShellWindow window)
		{
			mainWindow = window;
		}

		#endregion

		#region IMainMenuItemsProvider

		public void PopulateMainMenu(IMainMenuService mainMenuService)
		{
			// File/Exit
			var fileExit = new MenuItemCommand
			{
				Text = "Exit",
			};
			fileExit.Executed += OnCloseCommandExecuted;

			var fileMenuPartExit = new MenuItemGroup
			{
				Priority = 1000,
				ItemCommands = new[] { fileExit },
			};

			mainMenuService.AddMenuItemGroup(StandardMainMenuPartIDs.File, fileMenuPartExit);

			// View/Explorers/CloudExplorer
			var explorerCloudExplorer = new MenuItemCommand
			{
				Text = "Cloud Explorer",
				KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711083329), Modifiers = ResourceStrings.GetString(1711083353) },
			};
			explorerCloudExplorer.Executed += BringCloudExplorerToFront;

			// View/Explorers/Start Page
			var StartPage = new MenuItemCommand
			{
				Text = ResourceStrings.GetString(1711095473),
			};
			StartPage.Executed += ShowStartPageCommand;


			// View/Explorers/Properties
			var explorerProperties = new MenuItemCommand
			{
				Text = "Properties",
				KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711088052) },
			};
			explorerProperties.Executed += BringPropertyEditorToFront;

			var viewMenuPartExplorers = new MenuItemGroup
			{
				Priority = 1000,
				ItemCommands = new[] { StartPage, explorerCloudExplorer, explorerProperties },
			};

			mainMenuService.AddMenuItemGroup(StandardMainMenuPartIDs.View, viewMenuPartExplorers);
		}

		#endregion

		#region Public Methods

		public bool? ShowModalDialog(ShowDialogParameters arg)
		{
			if (arg == null)
			{
				throw new ArgumentNullException(nameof(arg));
			}
			if (arg.Dialog == null)
			{
				throw new InvalidOperationException("arg.Dialog cannon be null");
			}

			// Dialog and DialogOwner must be WPF Windows, otherwise the casts throw
			// InvalidCastException. Without an explicit owner the main window is used.
			var wpfWindow = (Window)arg.Dialog;
			wpfWindow.Owner = arg.DialogOwner != null ? (Window)arg.DialogOwner : GetMainWindow();

			return wpfWindow.ShowDialog();
		}

		public bool IsUIThread
		{
			get
			{
				return GetMainWindow().Dispatcher.CheckAccess();
			}
		}

		public void SetWaitCursor()
		{
			// The previous cursor is saved only when it is not already Wait, so repeated calls do
			// not overwrite the saved cursor with Wait.
			var prevCursor = System.Windows.Input.Mouse.OverrideCursor;
			if (prevCursor != System.Windows.Input.Cursors.Wait)
			{
				previousCursor = prevCursor;
				System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
			}

			// At most one clear is queued. ContextIdle runs after the current work and rendering
			// finish, so the wait cursor lasts until the UI thread goes idle.
			if (!isWaitCursorPending)
			{
				isWaitCursorPending = true;
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(ClearWaitCursor), System.Windows.Threading.DispatcherPriority.ContextIdle);
			}
		}

		private void ClearWaitCursor()
		{
			if (!isWaitCursorPending)
			{
				return;
			}

			// The saved cursor is restored only if the override is still Wait, so an override set
			// by someone else in the meantime is kept.
			if (System.Windows.Input.Mouse.OverrideCursor == System.Windows.Input.Cursors.Wait)
			{
				System.Windows.Input.Mouse.OverrideCursor = previousCursor;
			}

			isWaitCursorPending = false;
		}

		public void RaiseIdle()
		{
			// Copying to a local keeps an unsubscribe between the null check and the call from
			// causing a NullReferenceException.
			var idle = Idle;
			if (idle != null)
			{
				idle(this, EventArgs.Empty);
			}
		}

		private void RaiseIdleLimited()
		{
			FrameLimitedBeginInvoke(RaiseIdle, frameLimitedState);
		}

		/// <summary>
		///     Raises when WPF main window is being idle.
		/// </summary>
		public event EventHandler Idle;

		#endregion
		#region IDisposable

		public void Dispose()
		{
			ComponentDispatcher.ThreadIdle -= OnThreadIdle;
			System.Windows.Media.CompositionTarget.Rendering -= OnRendering;
		}

		#endregion

		#region IDialogServiceInputs

		public object DialogOwner
		{
			get
			{
				if (!isLoaded)
				{
					return null;
				}

				return GetMainWindow();
			}
		}

		#endregion


		#region IShutdownService

		public void Shutdown()
		{
			// Invoke is synchronous, so this returns after Close has run on the UI thread. Because
			// of OnExplicitShutdown, closing does not by itself end Run.
			GetMainWindow().Dispatcher.Invoke(new Action(CloseMainWindow));
		}

		#endregion
		#region IInitializedAndReadyNotification

		public bool IsInitializedAndReady
		{
			get
			{
				return isInitializedAndReady;
			}
		}

		private void SetInitializedAndReady(bool initializedAndReady)
		{
			isInitializedAndReady = initializedAndReady;
		}

		public event EventHandler InitializedAndReady;

		#endregion
		#region ISynchronizeInvoke

		/// <summary>
		///     Raises when a render pass is completed and a new frame is available.
		/// </summary>
		public event EventHandler FrameUpdated
		{
			add
			{
				// Add and remove are queued to the UI thread, so a handler takes effect only once
				// the dispatcher processes the item. Frames rendered before then are not delivered
				// to it.
				GetMainWindow().Dispatcher.BeginInvoke(new Action(() => AddFrameUpdated(value)));
			}
			remove
			{
				GetMainWindow().Dispatcher.BeginInvoke(new Action(() => RemoveFrameUpdated(value)));
			}
		}

		private void AddFrameUpdated(EventHandler eh)
		{
			// Delegates are immutable, so Combine builds a new list. The loop retries until no
			// other writer replaced the field between the read and the CompareExchange.
			EventHandler oldValue = frameUpdatedHandler;
			EventHandler assumedValue;
			do
			{
				assumedValue = oldValue;
				EventHandler newValue = (EventHandler)System.Delegate.Combine(assumedValue, eh);
				oldValue = System.Threading.Interlocked.CompareExchange(ref frameUpdatedHandler, newValue, assumedValue);
			} while (oldValue != assumedValue);
		}

		private void RemoveFrameUpdated(EventHandler eh)
		{
			EventHandler oldValue = frameUpdatedHandler;
			EventHandler assumedValue;
			do
			{
				assumedValue = oldValue;
				EventHandler newValue = (EventHandler)System.Delegate.Remove(assumedValue, eh);
				oldValue = System.Threading.Interlocked.CompareExchange(ref frameUpdatedHandler, newValue, assumedValue);
			} while (oldValue != assumedValue);
		}

		private void OnRendering(object sender, EventArgs e)
		{
			System.Windows.Media.RenderingEventArgs re = (System.Windows.Media.RenderingEventArgs)e;
			// Rendering can fire more than once for the same frame. Comparing RenderingTime raises
			// FrameUpdated only once per frame.
			if (re.RenderingTime == lastRenderingTime)
			{
				return;
			}
			lastRenderingTime = re.RenderingTime;
			frameUpdatedHandler?.Invoke(sender, re);
		}

		/// <summary>
		///     Executes the action synchronously.
		/// </summary>
		/// <param name="action">Action to execute.</param>
		public void Invoke(Action action)
		{
			GetMainWindow().Dispatcher.Invoke(action);
		}

		/// <summary>
		///     Executes the action asynchronously.
		/// </summary>
		/// <param name="action">Action to execute.</param>
		public void BeginInvoke(Action action)
		{
			GetMainWindow().Dispatcher.BeginInvoke(action);
		}

		/// <summary>
		///     Executes the action asynchronously.
		/// </summary>
		/// <param name="action">Action to execute.</param>
		/// <param name="state"><see cref="FrameLimitedActionState" /> to track current state.</param>
		public void FrameLimitedBeginInvoke(Action action, FrameLimitedActionState state)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}
			if (state == null)
			{
				throw new ArgumentNullException(nameof(state));
			}

			// Only one action per state is pending at a time. Calls made while Busy are dropped,
			// not queued.
			if (state.Busy)
			{
				return;
			}
			state.Busy = true;

			bool done = false;

			// Invoke action in a frame-limited manner:
			EventHandler updated = null;
			// The handler runs on the next new frame after it is attached, then unsubscribes
			// itself, so each action runs once.
			updated = new EventHandler(delegate
			{
				action();
				state.Busy = false;
				
				FrameUpdated -= updated;
			});

			FrameUpdated += updated;
		}

		#endregion
		#region IWebLinkService

		/// <summary>
		///     Opens a URI in a web browser with link resolving support.
		/// </summary>
		/// <param name="uri">URI to open.</param>
		public void OpenUri(string uri)
		{
			uriLauncher.Value.NavigateTo(uri);
		}

        #endregion

        #region Private Methods

        /// <summary>
        ///     Handles File/Exit menu command.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCloseCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
		{
			GetMainWindow().Close();
		}

		/// <summary>
		///     Handles View/Explorers/Cloud Explorer menu command.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void BringCloudExplorerToFront(object sender, MenuItemCommandExecutedEventArgs e)
		{
			cloudExplorerService.BringUIToFront();
		}

		private void ShowStartPageCommand(object sender, MenuItemCommandExecutedEventArgs e)
		{
			startPageService.ShowStartPage();
		}

		/// <summary>
		///     Handles View/Explorers/Properties menu command.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void BringPropertyEditorToFront(object sender, MenuItemCommandExecutedEventArgs e)
		{
			propertyEditorService.BringUIToFront();
		}

		private void CloseMainWindow()
		{
			GetMainWindow().Close();
		}
		#endregion


		#endregion

		#region Fields

		/// <summary>
		///     Flags whether the main window is loaded.
		/// </summary>
		private bool isLoaded;

		/// <summary>
		///     Flags that window messages arrived which require idle processing.
		/// </summary>
		private bool pendingIdleWork;

		#endregion


		#region Dependencies

		[Import]
		private IChassisService chassisService;

		/// <summary>
		///     Application lifetime.
		/// </summary>
		private int lifetimeCount;

		[Import]
		private IComponentCompositionService compositionService;

		/// <summary>
		///     Handles for WPF application.
		/// </summary>
		private Application application;

		/// <summary>
		///     Main WPF window.
		/// </summary>
		private ShellWindow mainWindow;

		[Import]
		private MainMenuController mainMenuService;

		[Import]
		private ICloudExplorerService cloudExplorerService;

		[Import]
		private IPropertyEditorService propertyEditorService;

		[Import]
		private IStartPageService startPageService;

        #endregion

        #region State

        /// <summary>
		///     true if override cursor is set right now by the service.
		/// </summary>
		private bool isWaitCursorPending;

		/// <summary>
		///     Saved instance of the override cursor prior to setting it (during SetWaitCursor).
		/// </summary>
		private System.Windows.Input.Cursor previousCursor;

		/// <summary>
		///     Flags that initial initialization is complete and UI is ready to accept invocations.
		/// </summary>
		private bool isInitializedAndReady;

		/// <summary>
		///     Keeps track of invocation from the main window dispatcher (built-into WPF).
		/// </summary>
		private readonly FrameLimitedActionState frameLimitedState = new FrameLimitedActionState();

		/// <summary>
		///     Rasised when a render pass is completed and a new frame is available.
		/// </summary>
		private EventHandler frameUpdatedHandler;

		/// <summary>
		///     Timestamp of the current rendering event.
		/// </summary>
		private TimeSpan lastRenderingTime;

		[Import]
		private System.Lazy<PathNavigator> uriLauncher;

		#endregion
	}
}
