// Missing from the first commit: nothing implemented IPropertyEditorService (the Properties tool window). Written from its
// callers: ChassisService (Initialize), ShellHost's View menu (BringUIToFront), DebouncedEditorLoader (Load, Clear,
// CurrentSessionID) and the providers' property lists (the Create*PropertyValueConverter/Editor factories).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell.Commands;
using JalvaDor.Contracts.Shell.ToolWindows;

namespace Dialogs
{
    [Export(typeof(IPropertyEditorService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PropertyEditorService : IPropertyEditorService, IToolWindow
    {
        const string ToolWindowID = "Properties";

        [Import]
        private IToolWindowsService toolWindowsService;

        [Import]
        private IDataFormattingService dataFormattingService;

        private PropertiesEditorControl control;
        private CancellationTokenSource pendingLoad;
        private string currentSessionID;
        private JalvaDor.Contracts.Annotations annotations;

        public void Initialize()
        {
            control = new PropertiesEditorControl();
            toolWindowsService.AddToolWindow(this);
        }

        public void BringUIToFront(CommandExecutionOrigin executionOrigin = CommandExecutionOrigin.Undefined)
        {
            toolWindowsService.MakeToolWindowVisible(ToolWindowID);
        }

        public string CurrentSessionID
        {
            get { return currentSessionID; }
        }

        public JalvaDor.Contracts.Annotations Annotations
        {
            get { return annotations; }
        }

        /// <summary>Starts a loading session; its result is shown only if no other session started or cleared it meanwhile.</summary>
        public async void Load(string sessionID, Func<CancellationToken, Task<PropertyEditorLoadingResult>> load)
        {
            if (!control.Dispatcher.CheckAccess())
            {
                control.Dispatcher.Invoke(() => Load(sessionID, load));
                return;
            }
            CancelPendingLoad();
            var cancellation = new CancellationTokenSource();
            pendingLoad = cancellation;
            currentSessionID = sessionID;
            control.ShowLoading();
            PropertyEditorLoadingResult result;
            try
            {
                result = await load(cancellation.Token);
            }
            catch (Exception)
            {
                result = null;
            }
            if (cancellation.IsCancellationRequested || currentSessionID != sessionID)
            {
                return;
            }
            pendingLoad = null;
            annotations = result == null ? null : result.Annotations;
            if (result == null)
            {
                control.Show(null, null, new PropertyItem[0]);
                return;
            }
            control.Show(result.Title, result.TypeTitle, result.Properties ?? new PropertyItem[0]);
        }

        public void Clear()
        {
            if (!control.Dispatcher.CheckAccess())
            {
                control.Dispatcher.Invoke(new Action(Clear));
                return;
            }
            CancelPendingLoad();
            currentSessionID = null;
            annotations = null;
            control.Show(null, null, new PropertyItem[0]);
        }

        public void Clear(string sessionID)
        {
            if (sessionID == currentSessionID)
            {
                Clear();
            }
        }

        private void CancelPendingLoad()
        {
            if (pendingLoad != null)
            {
                pendingLoad.Cancel();
                pendingLoad = null;
            }
        }

        public IPropertyValueConverter CreateFileSizePropertyValueConverter(bool allowMultipleValue = false)
        {
            return new FileSizePropertyValueConverter(dataFormattingService, allowMultipleValue);
        }

        public IPropertyValueConverter CreateDateTimePropertyValueConverter()
        {
            return new DateTimePropertyValueConverter();
        }

        public IPropertyValueConverter CreateMultipleEntriesPropertyValueConverter()
        {
            return new MultipleEntriesPropertyValueConverter();
        }

        public IPropertyValueConverter CreateEnumPropertyValueConverter<T>(Func<T, string> getText)
        {
            return new EnumPropertyValueConverter<T>(getText);
        }

        public IPropertyValueEditor CreateEnumDropDownPropertyEditor<T>(Func<IEnumerable<T>> getValues)
        {
            return new EnumDropDownPropertyEditor<T>(getValues);
        }

        #region IToolWindow

        public string ID
        {
            get { return ToolWindowID; }
        }

        public string ProviderID
        {
            get { return null; }
        }

        public string ServiceID
        {
            get { return null; }
        }

        public string Title
        {
            get { return "Properties"; }
        }

        public string Header
        {
            get { return Title; }
        }

        public object Image
        {
            get { return null; }
        }

        public object UI
        {
            get { return control; }
        }

        public ToolWindowPositioningInfo InitialPositioningInfo
        {
            get { return new ToolWindowPositioningInfo { DockLocation = ToolWindowDockLocation.Right }; }
        }

        #endregion
    }

    /// <summary>The Properties tool window's content: title, the properties by category (name, value editor), the description.</summary>
    internal sealed class PropertiesEditorControl : UserControl, IPropertyValueEditorHost
    {
        private readonly TextBlock title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 4, 4, 0) };
        private readonly TextBlock typeTitle = new TextBlock { Margin = new Thickness(4, 0, 4, 4) };
        private readonly ListView list = new ListView();
        private readonly TextBlock description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
        private readonly Popup popup = new Popup { StaysOpen = false };

        public PropertiesEditorControl()
        {
            var selector = new PropertyEditorTemplateSelector
            {
                ReadOnlyTemplate = MakeTemplate(typeof(TextBlock), TextBlock.TextProperty, nameof(PropertyItem2.DisplayText), BindingMode.OneWay),
                FallbackTemplate = MakeTemplate(typeof(TextBox), TextBox.TextProperty, nameof(PropertyItem2.DisplayText), BindingMode.TwoWay),
                TextTemplate = MakeDropDownTemplate(),
                DialogTemplate = MakeDialogTemplate()
            };
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "Name", DisplayMemberBinding = new Binding(nameof(PropertyItem2.Name)), Width = 120 });
            view.Columns.Add(new GridViewColumn { Header = "Value", CellTemplateSelector = selector, Width = 200 });
            list.View = view;
            list.SelectionChanged += (s, e) => description.Text = (list.SelectedItem as PropertyItem2)?.Description;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(typeTitle, 1);
            Grid.SetRow(list, 2);
            Grid.SetRow(description, 3);
            grid.Children.Add(title);
            grid.Children.Add(typeTitle);
            grid.Children.Add(list);
            grid.Children.Add(description);
            popup.PlacementTarget = list;
            Content = grid;
        }

        public void ShowLoading()
        {
            title.Text = "Loading...";
            typeTitle.Text = null;
            list.ItemsSource = null;
        }

        public void Show(string titleText, string typeTitleText, PropertyItem[] properties)
        {
            title.Text = titleText;
            typeTitle.Text = typeTitleText;
            var source = new ListCollectionView(properties.Select(p => new PropertyItem2(p)).ToList());
            source.GroupDescriptions.Add(new PropertyGroupDescription(nameof(PropertyItem2.Category)));
            list.ItemsSource = source;
        }

        private static DataTemplate MakeTemplate(Type type, DependencyProperty property, string path, BindingMode mode)
        {
            var element = new FrameworkElementFactory(type);
            element.SetBinding(property, new Binding(path) { Mode = mode, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            return new DataTemplate { VisualTree = element };
        }

        private static DataTemplate MakeDropDownTemplate()
        {
            var combo = new FrameworkElementFactory(typeof(ComboBox));
            combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(PropertyItem2.DropDownTexts)) { Mode = BindingMode.OneWay });
            combo.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(PropertyItem2.SelectedDropDownText)) { Mode = BindingMode.TwoWay });
            return new DataTemplate { VisualTree = combo };
        }

        private DataTemplate MakeDialogTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, "...");
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnEditButtonClick));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(PropertyItem2.DisplayText)) { Mode = BindingMode.OneWay });
            panel.AppendChild(button);
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }

        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            var item = ((FrameworkElement)sender).DataContext as PropertyItem2;
            if (item == null || item.Property.ValueEditor == null)
            {
                return;
            }
            PropertyItem = item.Property;
            item.Property.ValueEditor.Host = this;
            item.Property.ValueEditor.ShowModalUi();
        }

        #region IPropertyValueEditorHost

        public PropertyItem PropertyItem { get; set; }

        private ContextMenu dropDown;

        public void ShowDropDownUi(object[] items)
        {
            var menu = new ContextMenu { PlacementTarget = list };
            dropDown = menu;
            foreach (object item in items)
            {
                object value = item;
                var menuItem = new MenuItem { Header = PropertyItem.ValueConverter != null ? PropertyItem.ValueConverter.ConvertTo(item, typeof(string)) : item };
                menuItem.Click += (s, e) => PropertyItem.Value = value;
                menu.Items.Add(menuItem);
            }
            menu.IsOpen = true;
        }

        public void HideDropDownUi()
        {
            if (dropDown != null)
            {
                dropDown.IsOpen = false;
                dropDown = null;
            }
        }

        public void ShowInlineUi(object ui)
        {
            popup.Child = (UIElement)ui;
            popup.IsOpen = true;
        }

        public void HideInlineUi()
        {
            popup.IsOpen = false;
            popup.Child = null;
        }

        public void ShowModalUi(object ui)
        {
            var window = (Window)ui;
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        #endregion
    }
}
