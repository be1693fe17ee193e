using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BreadcrumbElements;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Shows a path as a row of breadcrumb items, with a header, a drop down of the parts that do not fit,
    /// a popup of the recent paths and a text box to type a path. It asks its owner for paths with PathRequested.
    /// </summary>
    [TemplatePart(Name = HeaderPartName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ItemsPartName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = PathTextBoxPartName, Type = typeof(TextBox))]
    [TemplatePart(Name = ExpandButtonHostPartName, Type = typeof(Decorator))]
    [TemplatePart(Name = RecentPathsButtonHostPartName, Type = typeof(Decorator))]
    [TemplatePart(Name = ExpandPopupPartName, Type = typeof(Popup))]
    [TemplatePart(Name = RecentPathsPopupPartName, Type = typeof(Popup))]
    public class BreadcrumbsControl : Control
    {
        public const string HeaderPartName = "PART_Header";
        public const string ItemsPartName = "PART_Items";
        public const string PathTextBoxPartName = "PART_PathTextBox";
        public const string ExpandButtonHostPartName = "PART_ExpandButtonHost";
        public const string RecentPathsButtonHostPartName = "PART_RecentPathsButtonHost";
        public const string ExpandPopupPartName = "PART_ExpandPopup";
        public const string RecentPathsPopupPartName = "PART_RecentPathsPopup";

        private const int MaximumRecentPaths = 20;

        /// <summary>
        /// The key of the style of the drop down list that shows the collapsed breadcrumb items (the theme provides it).
        /// </summary>
        public static readonly ComponentResourceKey DropdownListStyleKey = new ComponentResourceKey(typeof(BreadcrumbsControl), "DropdownListStyle");

        private static readonly IBreadcrumbsPathService defaultPathService = new BreadcrumbsPathService();

        private readonly ObservableCollection<BreadcrumbItem> breadcrumbItems = new ObservableCollection<BreadcrumbItem>();
        private readonly ObservableCollection<string> recentPaths = new ObservableCollection<string>();
        private object[] pathParts = new object[0];

        private FrameworkElement headerPart;
        private ItemsControl itemsPart;
        private TextBox pathTextBox;
        private ExpandPopupController expandButton;
        private Popup expandPopup;
        private BreadcrumbDropdownList expandList;
        private Popup recentPathsPopup;
        private ListBox recentPathsList;

        #region Dependency properties

        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            "Path", typeof(string), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(null, OnPathChanged));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PathServiceProperty = DependencyProperty.Register(
            "PathService", typeof(IBreadcrumbsPathService), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(null, OnPathChanged));

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(BreadcrumbsControlState), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(BreadcrumbsControlState.PathEditor));

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
            "IsEditing", typeof(bool), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsExpandPopupOpenProperty = DependencyProperty.Register(
            "IsExpandPopupOpen", typeof(bool), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(false, OnIsExpandPopupOpenChanged));

        public static readonly DependencyProperty IsRecentPathPopupOpenProperty = DependencyProperty.Register(
            "IsRecentPathPopupOpen", typeof(bool), typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(false, OnIsRecentPathPopupOpenChanged));

        /// <summary>Gets or sets the path shown.</summary>
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>Gets or sets the content shown before the breadcrumb items (typically an image).</summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>Gets or sets the service that splits the path into items (local file paths when null).</summary>
        public IBreadcrumbsPathService PathService
        {
            get { return (IBreadcrumbsPathService)GetValue(PathServiceProperty); }
            set { SetValue(PathServiceProperty, value); }
        }

        public BreadcrumbsControlState State
        {
            get { return (BreadcrumbsControlState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>Gets or sets whether the path text box is shown in place of the breadcrumb items.</summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsExpandPopupOpen
        {
            get { return (bool)GetValue(IsExpandPopupOpenProperty); }
            set { SetValue(IsExpandPopupOpenProperty, value); }
        }

        public bool IsRecentPathPopupOpen
        {
            get { return (bool)GetValue(IsRecentPathPopupOpenProperty); }
            set { SetValue(IsRecentPathPopupOpenProperty, value); }
        }

        /// <summary>Gets the breadcrumb items of the path.</summary>
        public ObservableCollection<BreadcrumbItem> BreadcrumbItems
        {
            get { return breadcrumbItems; }
        }

        /// <summary>Gets the paths shown before, most recent first.</summary>
        public ObservableCollection<string> RecentPaths
        {
            get { return recentPaths; }
        }

        #endregion

        #region Events

        public static readonly RoutedEvent PathRequestedEvent = EventManager.RegisterRoutedEvent(
            "PathRequested", RoutingStrategy.Bubble, typeof(BreadcrubmsPathRequestedEventHandler), typeof(BreadcrumbsControl));

        public static readonly RoutedEvent CancelledEvent = EventManager.RegisterRoutedEvent(
            "Cancelled", RoutingStrategy.Bubble, typeof(BreadcrumbsCancellationEventHandler), typeof(BreadcrumbsControl));

        public static readonly RoutedEvent BreadcrumbsDragEnterEvent = EventManager.RegisterRoutedEvent(
            "BreadcrumbsDragEnter", RoutingStrategy.Bubble, typeof(BreadcrubmsDragEventHandler), typeof(BreadcrumbsControl));

        public static readonly RoutedEvent BreadcrumbsDragOverEvent = EventManager.RegisterRoutedEvent(
            "BreadcrumbsDragOver", RoutingStrategy.Bubble, typeof(BreadcrubmsDragEventHandler), typeof(BreadcrumbsControl));

        public static readonly RoutedEvent BreadcrumbsDropEvent = EventManager.RegisterRoutedEvent(
            "BreadcrumbsDrop", RoutingStrategy.Bubble, typeof(BreadcrubmsDragEventHandler), typeof(BreadcrumbsControl));

        public static readonly RoutedEvent BreadcrumbsDragLeaveEvent = EventManager.RegisterRoutedEvent(
            "BreadcrumbsDragLeave", RoutingStrategy.Bubble, typeof(BreadcrubmsDragEventHandler), typeof(BreadcrumbsControl));

        /// <summary>Raised when the user asks for a path: a typed or recent path, a breadcrumb item or the header.</summary>
        public event BreadcrubmsPathRequestedEventHandler PathRequested
        {
            add { AddHandler(PathRequestedEvent, value); }
            remove { RemoveHandler(PathRequestedEvent, value); }
        }

        /// <summary>Raised when editing the path or choosing a recent path ends without a path.</summary>
        public event BreadcrumbsCancellationEventHandler Cancelled
        {
            add { AddHandler(CancelledEvent, value); }
            remove { RemoveHandler(CancelledEvent, value); }
        }

        public event BreadcrubmsDragEventHandler BreadcrumbsDragEnter
        {
            add { AddHandler(BreadcrumbsDragEnterEvent, value); }
            remove { RemoveHandler(BreadcrumbsDragEnterEvent, value); }
        }

        public event BreadcrubmsDragEventHandler BreadcrumbsDragOver
        {
            add { AddHandler(BreadcrumbsDragOverEvent, value); }
            remove { RemoveHandler(BreadcrumbsDragOverEvent, value); }
        }

        public event BreadcrubmsDragEventHandler BreadcrumbsDrop
        {
            add { AddHandler(BreadcrumbsDropEvent, value); }
            remove { RemoveHandler(BreadcrumbsDropEvent, value); }
        }

        public event BreadcrubmsDragEventHandler BreadcrumbsDragLeave
        {
            add { AddHandler(BreadcrumbsDragLeaveEvent, value); }
            remove { RemoveHandler(BreadcrumbsDragLeaveEvent, value); }
        }

        public event EventHandler IsExpandPopupOpenChanged;

        public event EventHandler IsRecentPathPopupOpenChanged;

        #endregion

        static BreadcrumbsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbsControl), new FrameworkPropertyMetadata(typeof(BreadcrumbsControl)));
        }

        public BreadcrumbsControl()
        {
            AllowDrop = true;
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnBreadcrumbItemClick));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (headerPart != null)
            {
                headerPart.MouseLeftButtonUp -= OnHeaderMouseLeftButtonUp;
            }
            if (pathTextBox != null)
            {
                pathTextBox.PreviewKeyDown -= OnPathTextBoxPreviewKeyDown;
                pathTextBox.LostKeyboardFocus -= OnPathTextBoxLostKeyboardFocus;
            }
            if (itemsPart != null)
            {
                itemsPart.LayoutUpdated -= OnItemsLayoutUpdated;
            }

            headerPart = GetTemplateChild(HeaderPartName) as FrameworkElement;
            itemsPart = GetTemplateChild(ItemsPartName) as ItemsControl;
            pathTextBox = GetTemplateChild(PathTextBoxPartName) as TextBox;
            expandPopup = GetTemplateChild(ExpandPopupPartName) as Popup;
            recentPathsPopup = GetTemplateChild(RecentPathsPopupPartName) as Popup;

            if (headerPart != null)
            {
                headerPart.MouseLeftButtonUp += OnHeaderMouseLeftButtonUp;
            }
            if (pathTextBox != null)
            {
                pathTextBox.PreviewKeyDown += OnPathTextBoxPreviewKeyDown;
                pathTextBox.LostKeyboardFocus += OnPathTextBoxLostKeyboardFocus;
            }
            if (itemsPart != null)
            {
                itemsPart.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(OverflowCollapsePanel)));
                itemsPart.ItemsSource = breadcrumbItems;
                itemsPart.LayoutUpdated += OnItemsLayoutUpdated;
            }

            expandButton = null;
            if (GetTemplateChild(ExpandButtonHostPartName) is Decorator expandHost)
            {
                expandButton = new ExpandPopupController(this) { Content = "\u00AB", Visibility = Visibility.Collapsed };
                expandButton.Click += OnExpandButtonClick;
                expandHost.Child = expandButton;
            }
            if (GetTemplateChild(RecentPathsButtonHostPartName) is Decorator recentHost)
            {
                var recentButton = new RecentPathBreadcrumbsItem(this) { Content = "\u25BE" };
                recentButton.Click += OnRecentPathsButtonClick;
                recentHost.Child = recentButton;
            }
            if (expandPopup != null)
            {
                expandList = new BreadcrumbDropdownList(this);
                expandList.SetResourceReference(StyleProperty, DropdownListStyleKey);
                expandPopup.Child = expandList;
                expandPopup.StaysOpen = false;
                expandPopup.Closed += (sender, e) => IsExpandPopupOpen = false;
            }
            if (recentPathsPopup != null)
            {
                recentPathsList = new ListBox { ItemsSource = recentPaths };
                recentPathsList.PreviewMouseLeftButtonUp += OnRecentPathsListMouseUp;
                recentPathsList.PreviewKeyDown += OnRecentPathsListKeyDown;
                recentPathsPopup.Child = recentPathsList;
                recentPathsPopup.StaysOpen = false;
                recentPathsPopup.Closed += OnRecentPathsPopupClosed;
            }
        }

        #region Path and items

        private IBreadcrumbsPathService GetPathService()
        {
            return PathService ?? defaultPathService;
        }

        private static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BreadcrumbsControl)d).UpdateItems();
        }

        private void UpdateItems()
        {
            string path = Path;
            pathParts = GetPathService().GetBreadcrumbItemsFromPath(path) ?? new object[0];
            breadcrumbItems.Clear();
            for (int i = 0; i < pathParts.Length; i++)
            {
                breadcrumbItems.Add(new BreadcrumbItem { Content = pathParts[i], PathIndex = i });
            }
            if (!string.IsNullOrEmpty(path))
            {
                recentPaths.Remove(path);
                recentPaths.Insert(0, path);
                while (recentPaths.Count > MaximumRecentPaths)
                {
                    recentPaths.RemoveAt(recentPaths.Count - 1);
                }
            }
        }

        private string GetItemPath(int index)
        {
            return GetPathService().GetPathFromBreadcrumbItem(pathParts, index);
        }

        private void RequestPath(BreadcrumbsPathControlType source, string path)
        {
            RaiseEvent(new BreadcrubmsPathRequestedEventArgs(PathRequestedEvent, source, path));
        }

        private void OnBreadcrumbItemClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is BreadcrumbItem item && !(item is BreadcrumbPopupItem))
            {
                e.Handled = true;
                RequestPath(BreadcrumbsPathControlType.BreadcrumbItem, GetItemPath(item.PathIndex));
            }
        }

        /// <summary>
        /// Navigates to the item picked in the drop down of the collapsed items.
        /// </summary>
        internal void kk(BreadcrumbItem breadcrumbItem)
        {
            int index = breadcrumbItem.PathIndex;
            if (breadcrumbItem is BreadcrumbPopupItem && expandList != null)
            {
                index = expandList.ItemContainerGenerator.IndexFromContainer(breadcrumbItem);
            }
            IsExpandPopupOpen = false;
            if (index >= 0)
            {
                RequestPath(BreadcrumbsPathControlType.BreadcrumbItem, GetItemPath(index));
            }
        }

        private void OnHeaderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            RequestPath(BreadcrumbsPathControlType.Header, null);
        }

        #endregion

        #region Collapsed items

        private int GetCollapsedItemsCount()
        {
            var panel = itemsPart == null ? null : VisualTreeUtilities.GetVisualChild<OverflowCollapsePanel>(itemsPart);
            return panel == null ? 0 : panel.CollapsedItemsCount;
        }

        private void OnItemsLayoutUpdated(object sender, EventArgs e)
        {
            if (expandButton == null)
            {
                return;
            }
            Visibility visibility = GetCollapsedItemsCount() > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (expandButton.Visibility != visibility)
            {
                expandButton.Visibility = visibility;
            }
        }

        private void OnExpandButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            IsExpandPopupOpen = !IsExpandPopupOpen;
        }

        private static void OnIsExpandPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (BreadcrumbsControl)d;
            bool isOpen = (bool)e.NewValue;
            if (isOpen && control.expandList != null)
            {
                control.expandList.ItemsSource = control.pathParts.Take(control.GetCollapsedItemsCount()).ToArray();
            }
            if (control.expandPopup != null)
            {
                control.expandPopup.IsOpen = isOpen;
            }
            control.IsExpandPopupOpenChanged?.Invoke(control, EventArgs.Empty);
        }

        #endregion

        #region Recent paths

        private void OnRecentPathsButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            IsRecentPathPopupOpen = !IsRecentPathPopupOpen;
        }

        private static void OnIsRecentPathPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (BreadcrumbsControl)d;
            bool isOpen = (bool)e.NewValue;
            control.State = isOpen ? BreadcrumbsControlState.RecentPathsPopup : BreadcrumbsControlState.PathEditor;
            if (control.recentPathsPopup != null)
            {
                control.recentPathsPopup.IsOpen = isOpen;
                if (isOpen && control.recentPathsList != null)
                {
                    control.recentPathsList.SelectedIndex = -1;
                    control.recentPathsList.Focus();
                }
            }
            control.IsRecentPathPopupOpenChanged?.Invoke(control, EventArgs.Empty);
        }

        private void OnRecentPathsListMouseUp(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsControl.ContainerFromElement(recentPathsList, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                ChooseRecentPath((string)item.Content);
            }
        }

        private void OnRecentPathsListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && recentPathsList.SelectedItem is string path)
            {
                e.Handled = true;
                ChooseRecentPath(path);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                IsRecentPathPopupOpen = false;
            }
        }

        private void ChooseRecentPath(string path)
        {
            recentPathsList.SelectedItem = path;
            IsRecentPathPopupOpen = false;
            RequestPath(BreadcrumbsPathControlType.PathEditor, path);
        }

        private void OnRecentPathsPopupClosed(object sender, EventArgs e)
        {
            bool chosen = recentPathsList != null && recentPathsList.SelectedItem != null;
            IsRecentPathPopupOpen = false;
            if (!chosen)
            {
                Cancel(BreadcrumbsControlState.RecentPathsPopup, Keyboard.FocusedElement);
            }
        }

        #endregion

        #region Path editing

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled && !IsEditing)
            {
                e.Handled = true;
                BeginEdit();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && !IsEditing && e.Key == Key.F4)
            {
                e.Handled = true;
                BeginEdit();
            }
        }

        /// <summary>
        /// Shows the path text box with the current path.
        /// </summary>
        public void BeginEdit()
        {
            if (pathTextBox == null)
            {
                return;
            }
            IsEditing = true;
            State = BreadcrumbsControlState.PathEditor;
            pathTextBox.Text = Path;
            pathTextBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                pathTextBox.Focus();
                pathTextBox.SelectAll();
            }));
        }

        private void OnPathTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                string text = pathTextBox.Text;
                IsEditing = false;
                RequestPath(BreadcrumbsPathControlType.PathEditor, text);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Cancel(BreadcrumbsControlState.PathEditor, null);
            }
        }

        private void OnPathTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsEditing)
            {
                Cancel(BreadcrumbsControlState.PathEditor, e.NewFocus);
            }
        }

        private void Cancel(BreadcrumbsControlState state, object nextFocus)
        {
            IsEditing = false;
            var args = new BreadcrumbsCancellationEventArgs(CancelledEvent, state, nextFocus);
            RaiseEvent(args);
            if (args.NextFocus is IInputElement element)
            {
                element.Focus();
            }
        }

        #endregion

        #region Drag and drop

        private BreadcrubmsDragEventArgs CreateDragEventArgs(RoutedEvent routedEvent, DragEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            var item = source == null ? null : VisualTreeUtilities.GetVisualParentOrSelf<BreadcrumbItem>(source);
            if (item != null && !(item is BreadcrumbPopupItem))
            {
                return new BreadcrubmsDragEventArgs(routedEvent, e, BreadcrumbsPathControlType.BreadcrumbItem, GetItemPath(item.PathIndex));
            }
            if (headerPart != null && source != null && headerPart.IsAncestorOf(source))
            {
                return new BreadcrubmsDragEventArgs(routedEvent, e, BreadcrumbsPathControlType.Header, null);
            }
            return new BreadcrubmsDragEventArgs(routedEvent, e, BreadcrumbsPathControlType.PathEditor, Path);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            RaiseEvent(CreateDragEventArgs(BreadcrumbsDragEnterEvent, e));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            RaiseEvent(CreateDragEventArgs(BreadcrumbsDragOverEvent, e));
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            RaiseEvent(CreateDragEventArgs(BreadcrumbsDropEvent, e));
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            RaiseEvent(CreateDragEventArgs(BreadcrumbsDragLeaveEvent, e));
        }

        #endregion
    }
}
