/*
 * One panel of the file management UI: it wraps a file system UI, holds its own toolbar actions,
 * and tracks whether it is selected, raising a change event.
 */
using System;
using System.Collections.ObjectModel;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Shell.Actions;

namespace JalvaDor.Contracts.Files.ManagementUI
{
    public interface IFileManagementPanelUI
    {
        IFileSystemUI FileSystemUI { get; }
		ObservableCollection<UIAction> CustomToolbarActions { get; }
		bool IsPanelSelected { get; set; }
        event EventHandler PanelSelectionChanged;
	}
}
