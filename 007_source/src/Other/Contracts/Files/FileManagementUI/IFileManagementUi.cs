/*
 * Disposable file manager with a left and a right panel, a settable SelectedPanel with a change
 * event, toolbar actions, and a Mode that switches between one and two panels. SelectedFileNodeIds
 * and FileNodeSelectionChanged expose the selected nodes, and UpdatePropertiesEditor asks for the
 * properties editor to be updated.
 */
using System;
using System.Collections.ObjectModel;
using JalvaDor.Contracts.Shell.Actions;

namespace JalvaDor.Contracts.Files.FileManagementUI
{
    public interface IFileManagementUi : IDisposable
    {
        string SettingsPrefix { get; set; }

        IFileManagementPanelUi LeftPanel { get; }
        IFileManagementPanelUi RightPanel { get; }
        IFileManagementPanelUi SelectedPanel { get; set; }
        ObservableCollection<UiAction> CustomToolbarActions { get; }
        event EventHandler SelectedPanelChanged;

        object UI { get; }
        FileManagementUiMode Mode { get; set; }

        string[] SelectedFileNodeIds { get; }
        event EventHandler FileNodeSelectionChanged;

        void Focus();

        void UpdatePropertiesEditor();
    }
}
