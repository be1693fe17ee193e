/*
 * One panel of the file manager: its file system UI, its own toolbar actions as an observable
 * collection, and a selected flag with a change event.
 */
using System;
using System.Collections.ObjectModel;
using JalvaDor.Contracts.FileSystem.UI;
using JalvaDor.Contracts.Shell.Actions;

namespace JalvaDor.Contracts.Files.FileManagementUI
{
    public interface IFileManagementPanelUi
    {
        IFileSystemUI FileSystemUi { get; }
        ObservableCollection<UiAction> CustomToolbarActions { get; }

        bool IsPanelSelected { get; set; }
        event EventHandler PanelSelectionChanged;
    }
}
