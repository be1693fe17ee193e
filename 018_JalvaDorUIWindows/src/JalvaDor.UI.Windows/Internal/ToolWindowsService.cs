/*
 * Places tool windows as tabs in the main window's left, right and document tab controls, and
 * reports activation and close requests to subscribers. Three collections stay in step: _idIndex
 * maps IDs to windows, _toolWindowList keeps them in insertion order, and _toolWindowPositionList
 * holds each window's current positioning, from which GetTabs picks the tab control. Initialize
 * must run before use so the main window's close requests, key presses, tab selection and keyboard
 * focus reach this service. Moving a window is a remove followed by an add, and every add or
 * remove rechecks whether the side panels should show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Windows.Contracts.UI.Images;
using Dialogs;

namespace App.Shell
{
	[Export(typeof(IToolWindowsService))]
	internal sealed class ToolWindowsService : IToolWindowsService
	{
		#region Constructors

		public ToolWindowsService()
		{
		}

		#endregion

		#region Private Default Payload

		#region Imports

		/// <summary>
		/// Source of the main window, which is fetched again on each use rather than cached.
		/// </summary>
		[Import]
		private ShellHost _shellHost;

		[Import]
		private Lazy<IImageSourceFactory> _imageSourceFactoryCell;

		#endregion

		#region Events

		#region ToolWindowCloseRequested

		/// <summary>
		/// Each event field is null until subscribed and is changed only by the
		/// compare-and-exchange loops in the event accessors below.
		/// </summary>
		private EventHandler<ToolWindowCloseRequestedEventArgs> _toolWindowCloseRequested;

		#endregion

		#region ToolWindowActivated

		private EventHandler<ToolWindowActivatedEventArgs> _toolWindowActivated;

		#endregion

		#region ToolWindowCopyRequested

		private EventHandler<ToolWindowCopyRequestedEventArgs> _toolWindowCopyRequested;

		#endregion

		#endregion

		#region Data Structures

		/// <summary>
		/// IDs compare ordinally, so case matters: "Tree" and "tree" are separate windows.
		/// </summary>
		private Dictionary<string, IToolWindow> _idIndex = new Dictionary<string, IToolWindow>(8, StringComparer.Ordinal);
		private List<IToolWindow> _toolWindowList = new List<IToolWindow>();
		/// <summary>
		/// Keyed by window instance. The positioning stored here decides which tab control holds a
		/// window, so an entry must exist for every added window until its tab has been removed.
		/// </summary>
		private Dictionary<IToolWindow, ToolWindowPositioningInfo> _toolWindowPositionList = new Dictionary<IToolWindow, ToolWindowPositioningInfo>();

		#endregion

		#endregion

		#region IToolWindowsService Members

		/// <summary>
		/// Must be called once after the main window exists; calling it again would subscribe every
		/// handler a second time and raise activation twice per change.
		/// </summary>
		public void Initialize()
		{
			var mainWindow = _shellHost.GetMainWindow();

			//
			// Intialize close request and keyboard handlers.
			//

			mainWindow.AddToolWindowCloseRequested(OnToolWindowCloseRequested);

			mainWindow.KeyDown += OnMainWindowKeyDown;

			//
			// Track selected tool window.
			//

			mainWindow.DocumentTabs.SelectionChanged += OnDocumentTabsSelectionChanged;
			mainWindow.LeftTabs.SelectionChanged += OnLeftTabsSelectionChanged;
			mainWindow.RightTabs.SelectionChanged += OnRightTabsSelectionChanged;

			// Keyboard focus covers the user returning to an already selected tab, which raises no
			// SelectionChanged.
			mainWindow.DocumentTabs.GotKeyboardFocus += OnTabsGotKeyboardFocus;
			mainWindow.LeftTabs.GotKeyboardFocus += OnTabsGotKeyboardFocus;
			mainWindow.RightTabs.GotKeyboardFocus += OnTabsGotKeyboardFocus;
		}

		/// <summary>
		/// GotKeyboardFocus bubbles from any element inside the tab control, so only focus landing
		/// on a TabItem counts, and only if that tab is already selected. justShown is false
		/// because the tab was already showing.
		/// </summary>
		private void OnTabsGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			TabItem tab = e.NewFocus as TabItem;
			if (tab == null)
				return;

			// Tag holds the IToolWindow set when the tab was created in AddToolWindow.
			IToolWindow toolWindow = (IToolWindow)tab.Tag;
			if (tab.IsSelected)
				RaiseToolWindowActivated(toolWindow, false);
		}

		private void OnDocumentTabsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			HandleSelectionChanged(sender, e);
		}

		private void OnLeftTabsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			HandleSelectionChanged(sender, e);
		}

		private void OnRightTabsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			HandleSelectionChanged(sender, e);
		}

		/// <summary>
		/// SelectionChanged is a routed event, so selections in list controls inside a tab's
		/// content also bubble here. Requiring a TabItem as the first added item filters those out,
		/// and an empty AddedItems, as in a pure deselection, is ignored.
		/// </summary>
		private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0)
				return;

			TabItem tab = e.AddedItems[0] as TabItem;
			if (tab == null)
				return;

			IToolWindow toolWindow = (IToolWindow)tab.Tag;
			// justShown is true because a different tab has just become selected.
			RaiseToolWindowActivated(toolWindow, true);
		}

		/// <summary>
		/// Builds the args from the window's three identifiers and passes them to any subscribers,
		/// with this service as sender.
		/// </summary>
		private void RaiseToolWindowActivated(IToolWindow toolWindow, bool justShown)
		{
			ToolWindowActivatedEventArgs args = new ToolWindowActivatedEventArgs
			{
				ID = toolWindow.ID,
				ProviderID = toolWindow.ProviderID,
				ServiceID = toolWindow.ServiceID,
				JustShown = justShown
			};
			if (_toolWindowActivated != null)
				_toolWindowActivated(this, args);
		}

		/// <summary>
		/// The main window passes the tool window as the event value. Subscribers receive only its
		/// ID, and the tab stays in place unless someone calls RemoveToolWindow.
		/// </summary>
		private void OnToolWindowCloseRequested(object sender, ObjectEventArgs e)
		{
			// Find the tool window.
			IToolWindow toolWindow = (IToolWindow)e.GetValue();

			if (_toolWindowCloseRequested != null)
				_toolWindowCloseRequested(this, new ToolWindowCloseRequestedEventArgs { ToolWindowID = toolWindow.ID });
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void OnMainWindowKeyDown(object sender, KeyEventArgs e)
		{
			// Only handle Escape and Tab keys.
			if (e.Key != Key.Escape && e.Key != Key.Tab)
				return;

			// Activate current document tool window.
			if (TryActivateCurrentDocument())
				e.Handled = true;
		}

		private bool TryActivateCurrentDocument()
		{
			var mainWindow = _shellHost.GetMainWindow();

			// Do nothing if focus is within the tabs.
			if (mainWindow.DocumentTabs.IsKeyboardFocusWithin)
				return false;

			// Get current tabs.
			TabItem currentTab = mainWindow.DocumentTabs.SelectedItem as TabItem;

			// With no selected document tab, or a tab whose Tag isn't a tool window, the key is
			// left unhandled.
			if (currentTab == null)
				return false;
			IToolWindow toolWindow = currentTab.Tag as IToolWindow;
			if (toolWindow == null)
				return false;

			RaiseToolWindowActivated(toolWindow, false);

			return true;
		}

		/// <summary>
		/// Only the side panels collapse when empty, together with their splitters so no stray
		/// divider stays visible; the document tabs are left as they are.
		/// </summary>
		private void UpdateSideTabsVisibility()
		{
			var mainWindow = _shellHost.GetMainWindow();

			TabControl tabs = mainWindow.LeftTabs;
			GridSplitter splitter = mainWindow.LeftSplitter;
			Visibility visibility = (tabs.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
			tabs.Visibility = visibility;
			splitter.Visibility = visibility;

			tabs = mainWindow.RightTabs;
			splitter = mainWindow.RightSplitter;
			visibility = (tabs.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
			tabs.Visibility = visibility;
			splitter.Visibility = visibility;
		}

		private TabControl GetTabs(IToolWindow toolWindow)
		{
			// Throws KeyNotFoundException for a window that isn't added, since the tab control is
			// derived from its stored positioning.
			ToolWindowPositioningInfo positioning = _toolWindowPositionList[toolWindow];
			return GetTabs(positioning);
		}

		private TabControl GetTabs(ToolWindowPositioningInfo info)
		{
			var mainWindow = _shellHost.GetMainWindow();

			// Left-side locations map to the left tabs and right-side ones to the right tabs. Any
			// other value, including one this switch doesn't list, throws.
			switch (info.DockLocation)
			{
				case ToolWindowDockLocation.Left:
				case ToolWindowDockLocation.LeftTop:
				case ToolWindowDockLocation.DockedLeftBottom:
					return mainWindow.LeftTabs;
				case ToolWindowDockLocation.Right:
				case ToolWindowDockLocation.RightTop:
					return mainWindow.RightTabs;
				case ToolWindowDockLocation.Document:
					return mainWindow.DocumentTabs;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Starts from the window's own initial positioning; SetToolWindowPositioning reuses the
		/// private overload with a caller-supplied one.
		/// </summary>
		public void AddToolWindow(IToolWindow toolWindow)
		{
			AddToolWindow(toolWindow, toolWindow.InitialPositioningInfo);
		}

		private void AddToolWindow(IToolWindow toolWindow, ToolWindowPositioningInfo positioning)
		{
			_toolWindowList.Add(toolWindow);
			// Dictionary.Add throws ArgumentException if the ID is already present.
			_idIndex.Add(toolWindow.ID, toolWindow);
			// Must be stored before GetTabs, which reads the dock location from this dictionary.
			_toolWindowPositionList[toolWindow] = positioning;

			TabControl tabs = GetTabs(toolWindow);

			object content = toolWindow.UI;
			// Side windows get a ToolWindowHost wrapper carrying the window's Header, while
			// document tabs show the UI directly. This is why RefreshToolWindow only updates a
			// host when one exists.
			if (positioning.DockLocation != ToolWindowDockLocation.Document)
			{
				ToolWindowHost container = new ToolWindowHost();
				container.SetHeader(toolWindow.Header);
				container.ContentHost.Content = toolWindow.UI;
				content = container;
			}

			// The tab style is looked up by resource key, one key for document tabs and another
			// for side tabs; FindResource throws if the key isn't found.
			TabItem tabItem = new TabItem
			{
				Header = CreateHeader(toolWindow),
				Content = content,
				Tag = toolWindow,
				Style = (Style)tabs.FindResource((positioning.DockLocation == ToolWindowDockLocation.Document) ? ResourceStrings.GetString(1711095261) : ResourceStrings.GetString(1711095089))
			};
			// A requested index up to Count is honoured, where Count itself means append; a larger
			// or missing index appends. Example: TabIndex 5 with 3 existing tabs puts the tab at
			// index 3.
			if (positioning.TabIndex.HasValue && (positioning.TabIndex.Value <= tabs.Items.Count))
				tabs.Items.Insert(positioning.TabIndex.Value, tabItem);
			else
				tabs.Items.Add(tabItem);
			// The actual index is written back and stored again, so GetToolWindowPositioning
			// reports where the tab really went: 3 in the example above.
			positioning.TabIndex = tabs.Items.IndexOf(tabItem);
			_toolWindowPositionList[toolWindow] = positioning;

			UpdateSideTabsVisibility();
		}

		/// <summary>
		/// Builds a fresh header each time. A null image stays null; any other image is turned into
		/// an image source by the factory.
		/// </summary>
		private ToolWindowTabHeader CreateHeader(IToolWindow toolWindow)
		{
			object image = toolWindow.Image;
			if (image != null)
				image = _imageSourceFactoryCell.Value.GetImageSource(image);

			ToolWindowTabHeader header = new ToolWindowTabHeader();
			header.SetTitle(toolWindow.Title);
			header.Image = image;
			return header;
		}


		/// <summary>
		/// Unknown IDs throw KeyNotFoundException from GetToolWindowByID. The tab is found and
		/// removed before the position entry is dropped, because GetTabs and FindTabItem both need
		/// that entry.
		/// </summary>
		public void RemoveToolWindow(string id)
		{
			IToolWindow toolWindow = GetToolWindowByID(id);
			TabControl tabs = GetTabs(toolWindow);
			TabItem tabItem = FindTabItem(toolWindow);
			tabs.Items.Remove(tabItem);

			_toolWindowList.Remove(toolWindow);
			_idIndex.Remove(id);
			_toolWindowPositionList.Remove(toolWindow);

			UpdateSideTabsVisibility();
		}

		/// <summary>
		/// Throwing lookup; TryGetToolWindowByID and IsToolWindowAdded are the non-throwing forms.
		/// </summary>
		public IToolWindow GetToolWindowByID(string id)
		{
			return _idIndex[id];
		}

		public bool TryGetToolWindowByID(string id, out IToolWindow toolWindow)
		{
			return _idIndex.TryGetValue(id, out toolWindow);
		}

		/// <summary>
		/// Matches by reference on the Tag set in AddToolWindow, and returns null if no tab in the
		/// window's tab control holds it.
		/// </summary>
		private TabItem FindTabItem(IToolWindow toolWindow)
		{
			TabControl tabs = GetTabs(toolWindow);
			foreach (TabItem tabItem in tabs.Items)
			{
				if (tabItem.Tag != toolWindow)
					continue;

				return tabItem;
			}
			return null;
		}

		/// <summary>
		/// Selecting the tab fires SelectionChanged, which raises activation with justShown true.
		/// If the tab is already selected no selection change occurs, so activation is raised here
		/// directly with justShown false.
		/// </summary>
		public void MakeToolWindowVisible(string id)
		{
			IToolWindow toolWindow = GetToolWindowByID(id);
			TabControl tabs = GetTabs(toolWindow);
			TabItem tabItem = FindTabItem(toolWindow);
			if (tabs.SelectedItem == tabItem)
				RaiseToolWindowActivated(toolWindow, false);
			else
				tabs.SelectedItem = tabItem;
		}

		public ToolWindowPositioningInfo GetToolWindowPositioning(string id)
		{
			IToolWindow toolWindow = GetToolWindowByID(id);
			return _toolWindowPositionList[toolWindow];
		}

		/// <summary>
		/// The window is fetched before RemoveToolWindow drops it from the index, then re-added
		/// with the new positioning. This may move it to another tab control, and it always
		/// produces a new TabItem and header.
		/// </summary>
		public void SetToolWindowPositioning(string id, ToolWindowPositioningInfo positioning)
		{
			IToolWindow toolWindow = GetToolWindowByID(id);
			RemoveToolWindow(id);
			AddToolWindow(toolWindow, positioning);
		}

		/// <summary>
		/// Rebuilds the tab header from the window's current Title and Image. The host header is
		/// refreshed only for side windows, which are the ones wrapped in ToolWindowHost.
		/// </summary>
		public void RefreshToolWindow(string id)
		{
			IToolWindow toolWindow = GetToolWindowByID(id);
			TabItem tabItem = FindTabItem(toolWindow);
			tabItem.Header = CreateHeader(toolWindow);
			ToolWindowHost container = tabItem.Content as ToolWindowHost;
			if (container != null)
				container.SetHeader(toolWindow.Header);
		}

		/// <summary>
		/// Each accessor updates its field with a compare-and-exchange retry loop, so concurrent
		/// subscribes or unsubscribes don't overwrite each other. The debug assertion flags adding
		/// a handler equal to the whole current list, such as subscribing the same sole handler
		/// twice.
		/// </summary>
		public event EventHandler<ToolWindowCloseRequestedEventArgs> ToolWindowCloseRequested
		{
			add
			{
				for (;;)
				{
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerBeforeAddition = _toolWindowCloseRequested;
					Debug.Assert((Delegate)handlerBeforeAddition != (Delegate)value);
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerAfterAddition = (EventHandler<ToolWindowCloseRequestedEventArgs>)Delegate.Combine(handlerBeforeAddition, value);
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerRightAfterAddition = Interlocked.CompareExchange(ref _toolWindowCloseRequested, handlerAfterAddition, handlerBeforeAddition);
					if (handlerRightAfterAddition == handlerBeforeAddition)
						break;
				}
			}
			remove
			{
				for (;;)
				{
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerBeforeRemoval = _toolWindowCloseRequested;
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerAfterRemoval = (EventHandler<ToolWindowCloseRequestedEventArgs>)Delegate.Remove(handlerBeforeRemoval, value);
					EventHandler<ToolWindowCloseRequestedEventArgs> handlerRightAfterRemoval = Interlocked.CompareExchange(ref _toolWindowCloseRequested, handlerAfterRemoval, handlerBeforeRemoval);
					if (handlerRightAfterRemoval == handlerBeforeRemoval)
						break;
				}
			}
		}

		public event EventHandler<ToolWindowActivatedEventArgs> ToolWindowActivated
		{
			add
			{
				for (;;)
				{
					EventHandler<ToolWindowActivatedEventArgs> handlerBeforeAddition = _toolWindowActivated;
					Debug.Assert((Delegate)handlerBeforeAddition != (Delegate)value);
					EventHandler<ToolWindowActivatedEventArgs> handlerAfterAddition = (EventHandler<ToolWindowActivatedEventArgs>)Delegate.Combine(handlerBeforeAddition, value);
					EventHandler<ToolWindowActivatedEventArgs> handlerRightAfterAddition = Interlocked.CompareExchange(ref _toolWindowActivated, handlerAfterAddition, handlerBeforeAddition);
					if (handlerRightAfterAddition == handlerBeforeAddition)
						break;
				}
			}
			remove
			{
				for (;;)
				{
					EventHandler<ToolWindowActivatedEventArgs> handlerBeforeRemoval = _toolWindowActivated;
					EventHandler<ToolWindowActivatedEventArgs> handlerAfterRemoval = (EventHandler<ToolWindowActivatedEventArgs>)Delegate.Remove(handlerBeforeRemoval, value);
					EventHandler<ToolWindowActivatedEventArgs> handlerRightAfterRemoval = Interlocked.CompareExchange(ref _toolWindowActivated, handlerAfterRemoval, handlerBeforeRemoval);
					if (handlerRightAfterRemoval == handlerBeforeRemoval)
						break;
				}
			}
		}

		public bool IsToolWindowAdded(string id)
		{
			IToolWindow toolWindow;
			return TryGetToolWindowByID(id, out toolWindow);
		}

		public event EventHandler<ToolWindowCopyRequestedEventArgs> ToolWindowCopyRequested
		{
			add
			{
				for (;;)
				{
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerBeforeAddition = _toolWindowCopyRequested;
					Debug.Assert((Delegate)handlerBeforeAddition != (Delegate)value);
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerAfterAddition = (EventHandler<ToolWindowCopyRequestedEventArgs>)Delegate.Combine(handlerBeforeAddition, value);
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerRightAfterAddition = Interlocked.CompareExchange(ref _toolWindowCopyRequested, handlerAfterAddition, handlerBeforeAddition);
					if (handlerRightAfterAddition == handlerBeforeAddition)
						break;
				}
			}
			remove
			{
				for (;;)
				{
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerBeforeRemoval = _toolWindowCopyRequested;
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerAfterRemoval = (EventHandler<ToolWindowCopyRequestedEventArgs>)Delegate.Remove(handlerBeforeRemoval, value);
					EventHandler<ToolWindowCopyRequestedEventArgs> handlerRightAfterRemoval = Interlocked.CompareExchange(ref _toolWindowCopyRequested, handlerAfterRemoval, handlerBeforeRemoval);
					if (handlerRightAfterRemoval == handlerBeforeRemoval)
						break;
				}
			}
		}

		/// <summary>
		/// Copy requests are raised only when a caller invokes this method; none of the main window
		/// handlers hooked up in Initialize trigger it.
		/// </summary>
		public void RaiseToolWindowCopyRequested(ToolWindowCopyRequestedEventArgs args)
		{
			if (_toolWindowCopyRequested != null)
				_toolWindowCopyRequested(this, args);
		}

		#endregion
	}
}
