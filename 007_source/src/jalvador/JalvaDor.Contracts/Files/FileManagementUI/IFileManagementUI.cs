using JalvaDor.Contracts.Shell.Actions;
using System;
using System.Collections.ObjectModel;

namespace JalvaDor.Contracts.Files.FileManagementUI
{
    /// <summary>
    /// Provides file management user interface.
    /// </summary>
    public interface IFileManagementUI : IDisposable
    {
        /// <summary>
        /// Gets or sets the mode of the UI.
        /// </summary>
        FileManagementUIMode Mode { get; set; }


        /// <summary>
        /// Gets the left panel.
        /// </summary>
        IFileManagementPanelUI LeftPanel { get; }

        /// <summary>
        /// Gets the right panel.
        /// </summary>
        IFileManagementPanelUI RightPanel { get; }

        /// <summary>
        /// Gets or sets the selected panel.
        /// The selected panel can be set only if both panels are fully initialized.
        /// </summary>
        IFileManagementPanelUI SelectedPanel { get; set; }


        /// <summary>
        /// Occurs when either the left or right panel add events occur, signifying that the selected panel may change.
        /// </summary>
        event EventHandler SelectedPanelChanged;

        /// <summary>
        /// Gets the UI actions which are to be placed in the panel toolbar in addition to any internal actions.
        /// </summary>
        ObservableCollection<UIAction> CustomToolbarActions { get; }


        /// <summary>
        /// Focuses the UI.
        /// </summary>
        void Focus();

        /// <summary>
        /// Gets the UI framework element.
        /// </summary>
        object UI { get; }

        /// <summary>
        /// Gets or sets a prefix for settings to remember and retrieve, so that multiple instances can be distinguished with settings stores.
        /// </summary>
        string SettingsPrefix { get; set; }


        /// <summary>
        /// Gets the selected file node ids.
        /// </summary>
        string[] SelectedFileNodeIDs { get; }

        /// <summary>
        /// Occurs when file node selection changes.
        /// </summary>
        event EventHandler FileNodeSelectionChanged;

        /// <summary>
        /// Updates the properties editor.
        /// </summary>
        void UpdatePropertiesEditor();
    }
}
