using JalvaDor.Contracts.FileSystem.UI;
using JalvaDor.Contracts.Shell.Actions;
using System;
using System.Collections.ObjectModel;

namespace JalvaDor.Contracts.Files.FileManagementUI
{
    /// <summary>
    /// Provides file management user interface for a panel.
    /// </summary>
    public interface IFileManagementPanelUI
    {
        /// <summary>
        /// Gets the file system UI.
        /// </summary>
        IFileSystemUI FileSystemUI { get; }

        /// <summary>
        /// Gets the custom toolbar actions for the panel.
        /// </summary>
        ObservableCollection<UIAction> CustomToolbarActions { get; }


        /// <summary>
        /// Gets or sets a value indicating whether the panel is selected.
        /// </summary>
        bool IsPanelSelected { get; set; }

        /// <summary>
        /// Occurs when a panel receives or loses its selection.
        /// </summary>
        event EventHandler PanelSelectionChanged;
    }
}
