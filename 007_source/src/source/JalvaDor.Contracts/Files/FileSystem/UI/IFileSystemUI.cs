/*
 * Describes a browsable file system panel bound to a file system provider, with a current location
 * and a selection. It pairs Can checks with Show commands for delete, rename, copy or move,
 * directory creation, upload and download. Clipboard support comes through its base interface, and
 * an alternative data provider can be attached.
 */
using System;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Shell.Clipboard;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
    /// <summary>
    /// Represents a file system UI.
    /// </summary>
    public interface IFileSystemUI : IClipboardSupportAgent
    {
		string SettingsPrefix { get; set; }

		object Surface { get; }
		void Focus();
		bool PanelActive { get; set; }
		bool IsInactiveHighlighted { get; set; }
        bool CanDeleteSelectedItems { get; }
		bool CanRenameSelectedItem { get; }
		bool CanCreateDirectory { get; }
		bool CanCopySelectedItems { get; }
		bool CanMoveSelectedItems { get; }
		bool CanRefresh { get; }
		bool CanUploadFolder { get; }
		bool CanUploadFile { get; }
		void Refresh();
        void ShowDeletionUIForSelectedItems();
        void ShowCopyOrMoveUIForSelectedItems(FileSystemUICopyOrMoveParameters parameters);
        void ShowDirectoryCreationUI();
        void ShowRenameUIForSelectedItem();
		void ShowUploadFileUI();
		void ShowUploadFolderUI();
		void ShowDownloadUIForSelectedItems();
		string DefaultLocationID { get; set; }
		string CurrentLocationID { get; set; }
		event EventHandler<FileSystemUICurrentLocationChangedEventArgs> CurrentLocationChanged;
		event EventHandler ItemsLoadingStarted;

		/// <summary>
		/// Selection is set as IDs; SelectedNodes gives the matching node objects read-only.
		/// </summary>
		string[] SelectedNodeIDs { get; set; }
		IFileSystemNode[] SelectedNodes { get; }
		event EventHandler SelectionChanged;

		string[] NodeIDs { get; }
		string CurrentNodeID { get; }

		IFileSystemProvider FileSystemProvider { get; set; }
		event EventHandler FileSystemProviderChanged;
		IFileSystemUIDataProvider AlternativeDataProvider { get; set; }
	}
}
