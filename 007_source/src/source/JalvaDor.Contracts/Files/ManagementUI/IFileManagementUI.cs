/*
 * Disposable file management UI with left and right panels, a single- or two-panel mode, and a
 * selected panel that can be read or set. It also exposes toolbar actions, the host UI object, a
 * settings prefix, the selected file node IDs with their change event, and a refresh of the
 * properties editor.
 */
using System;
using System.Collections.ObjectModel;
using JalvaDor.Contracts.Shell.Actions;

namespace JalvaDor.Contracts.Files.ManagementUI
{
    /// <summary>
    /// Represents a file management UI.
    /// </summary>
    public interface IFileManagementUI : IDisposable
    {
		FileManagementUIMode Mode { get; set; }
		IFileManagementPanelUI LeftPanel { get; }
		IFileManagementPanelUI RightPanel { get; }
		IFileManagementPanelUI SelectedPanel { get; set; }
        event EventHandler SelectedPanelChanged;
		ObservableCollection<UIAction> CustomToolbarActions { get; }
		void Focus();
		object UI { get; }
		string SettingsPrefix { get; set; }
		string[] SelectedFileNodeIDs { get; }
		event EventHandler FileNodeSelectionChanged;
		void UpdatePropertiesEditor();
	}
}
