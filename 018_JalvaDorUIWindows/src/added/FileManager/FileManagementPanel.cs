// One pane of the file manager (FileManagementControl's leftPanel and rightPanel): hosts a FileSystemView
// made by FileSystemUIService and tells its control when the user selects it.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Shell;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Shell.Actions;

namespace Dialogs
{
    internal sealed class FileManagementPanel : UserControl, IFileManagementPanelUI, IDisposable
    {
        private readonly ObservableCollection<UIAction> customToolbarActions = new ObservableCollection<UIAction>();
        private FileSystemView fileSystemView;
        private bool isPanelSelected;

        [Import]
        private FileSystemUIService fileSystemUIService;

        public void Initialize()
        {
            fileSystemView = fileSystemUIService.CreateFileSystemUI();
            Content = fileSystemView;
            AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(OnPreviewMouseDown), true);
            AddHandler(UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus), true);
        }

        public FileSystemView GetWindowsFileSystemUI()
        {
            return fileSystemView;
        }

        public IFileSystemUI FileSystemUI
        {
            get { return fileSystemView; }
        }

        /// <summary>The toolbar actions of the file manager that holds the panel (its toolbar shows them); the panel's own outside one.</summary>
        public ObservableCollection<UIAction> CustomToolbarActions
        {
            get
            {
                DependencyObject element = this;
                while (element != null && !(element is FileManagementControl))
                    element = LogicalTreeHelper.GetParent(element) ?? System.Windows.Media.VisualTreeHelper.GetParent(element);
                var owner = element as FileManagementControl;
                return owner != null && owner.CustomToolbarActions != null ? owner.CustomToolbarActions : customToolbarActions;
            }
        }

        public bool IsPanelSelected
        {
            get { return isPanelSelected; }
            set
            {
                if (isPanelSelected == value)
                    return;
                isPanelSelected = value;
                PanelSelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler PanelSelectionChanged;

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsPanelSelected = true;
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IsPanelSelected = true;
        }

        public void Dispose()
        {
            Content = null;
        }
    }
}
