/*
 * Contract for one browsable file system panel, which also inherits the clipboard copy, cut and
 * paste members. It wraps a UI object and tracks focus, panel activation and inactive
 * highlighting. Each Can flag has a matching Show or Refresh command next to it. The current
 * location, the selection and the active FileSystemProvider each come with a change event, and
 * AlternativeDataProvider can hold another source for the displayed items.
 */
using System;
using JalvaDor.Contracts.Shell;

namespace JalvaDor.Contracts.FileSystem.UI
{
    public interface IFileSystemUI : IClipboardSupportAgent
    {
        string SettingsPrefix { get; set; }

        object UI { get; }
        void Focus();

        bool PanelActive { get; set; }
        bool IsInactiveHighlighted { get; set; }
        event EventHandler GotFocus;
        event EventHandler LostFocus;

        bool CanDeleteSelectedItems { get; }
        bool CanRenameSelectedItem { get; }
        bool CanCreateDirectory { get; }
        bool CanCopySelectedItems { get; }
        bool CanMoveSelectedItems { get; }
        bool CanGoUp { get; }
        bool CanRefresh { get; }
        bool CanUploadFolder { get; }
        bool CanUploadFile { get; }

        void ShowDeletionUiForSelectedItems();
        void ShowCopyOrMoveUiForSelectedItems(FileSystemUiCopyOrMoveParameters parameters);
        void ShowDirectoryCreationUi();
        void ShowRenameUiForSelectedItem();
        void ShowDownloadUiForSelectedItems();
        void ShowUploadFileUiForSelectedItems();
        void ShowUploadFolderUiForSelectedItems();

        string CurrentLocationId { get; set; }
        string DefaultLocationId { get; set; }
        event EventHandler<FileSystemUiCurrentLocationChangedEventArgs> CurrentLocationChanged;

        string[] SelectedNodeIds { get; set; }
        event EventHandler SelectionChanged;
        
        IFileSystemProvider FileSystemProvider { get; set; }
        event EventHandler FileSystemProviderChanged;

        void Refresh();
        IFileSystemUiDataProvider AlternativeDataProvider { get; set; }
    }
}
