// FileSystemView as the shell's clipboard agent: cut, copy and paste of the selected nodes, which no piece holds.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.UI.Windows.Files.FileSystem;

namespace Dialogs
{
    partial class FileSystemView
    {
        /// <summary>The shell's clipboard format that tells whether files were cut or copied.</summary>
        private const string PreferredDropEffectFormat = "Preferred DropEffect";

        public bool CanCopyToClipboard
        {
            get { return CanCopySelectedItems; }
        }

        public bool CanCutToClipboard
        {
            get { return CanMoveSelectedItems; }
        }

        public bool CanPasteFromClipboard
        {
            get
            {
                if (IsSuppressed() || isDisabled || clipboardItems == null || GetSearchFilter() != null)
                    return false;
                if (AlternativeDataProvider != null && AlternativeDataProvider.CanDropOrPasteFiles == false)
                    return false;
                if (clipboardCheckResult == null)
                {
                    UniformBulkOperationType operationType;
                    FilesDragAndDropData data = GetPreparedDataForCopyCut(out operationType, true);
                    clipboardCheckResult = HasDragPayload(data) && (data.GetFiles() == null || !CanDropIntoNode(CurrentLocationID, data.GetId(), data.GetText(), data.GetFiles()));
                }
                return clipboardCheckResult.Value;
            }
        }

        public void CopyToClipboard()
        {
            if (CanCopyToClipboard)
                PutSelectionOnClipboard(DragDropEffects.Copy);
        }

        public void CutToClipboard()
        {
            if (CanCutToClipboard)
                PutSelectionOnClipboard(DragDropEffects.Move);
        }

        public void PasteFromClipboard()
        {
            if (!CanPasteFromClipboard)
                return;
            UniformBulkOperationType operationType;
            FilesDragAndDropData data = GetPreparedDataForCopyCut(out operationType, false);
            if (!HasDragPayload(data))
                return;
            IDataObject clipboardData = Clipboard.GetDataObject();
            if (operationType == UniformBulkOperationType.Move)
                Clipboard.Clear();
            PerformBulkTransfer(data, CurrentLocationID, FileSystemProvider.Project, FileSystemProvider.ServiceName, operationType, true, false, clipboardData);
        }

        private void PutSelectionOnClipboard(DragDropEffects effect)
        {
            var nodes = SelectedNodes;
            var data = new FilesDragAndDropData();
            data.SetFiles(SelectedNodeIDs);
            data.SetFileSizes(nodes.ToDictionary(node => node.ID, node => node.Size, StringComparer.Ordinal));
            data.SetId(FileSystemProvider.Project.ID);
            data.SetText(FileSystemProvider.ServiceName);

            var dataObject = new FileSystemDataObject(FileSystemProvider, nodes);
            dataObject.SetData(ResourceStrings.GetString(1711087755), data);
            SetPreferredDropEffect(dataObject, effect);

            clipboardDataObject = dataObject;
            Clipboard.SetDataObject(dataObject);
            clipboardTimer.Start();
        }

        /// <summary>
        /// The nodes the clipboard holds (this program's own, or local files) and whether they were cut (Move) or copied.
        /// Null when the clipboard holds no files. With peek the clipboard is only read.
        /// </summary>
        private FilesDragAndDropData GetPreparedDataForCopyCut(out UniformBulkOperationType operationType, bool peek)
        {
            operationType = UniformBulkOperationType.Copy;
            IDataObject clipboardData;
            try
            {
                clipboardData = Clipboard.GetDataObject();
            }
            catch
            {
                return null;
            }
            if (clipboardData == null)
                return null;

            FilesDragAndDropData data = clipboardData.GetData(ResourceStrings.GetString(1711087755)) as FilesDragAndDropData;
            if (data == null)
            {
                var localPaths = clipboardData.GetData(DataFormats.FileDrop) as string[];
                if (localPaths == null)
                    return null;
                var context = new DragSourceContext();
                context.LocalFileSystem = localFileSystem;
                data = new FilesDragAndDropData();
                data.SetId(((JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemProvider)localFileSystem).Project.ID);
                data.SetText(((JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemProvider)localFileSystem).ServiceName);
                data.SetFiles(localPaths.Select(context.ConvertPath).ToArray());
            }

            if (GetPreferredDropEffect(clipboardData) == DragDropEffects.Move)
                operationType = UniformBulkOperationType.Move;
            return data;
        }

        private static void SetPreferredDropEffect(IDataObject dataObject, DragDropEffects effect)
        {
            dataObject.SetData(PreferredDropEffectFormat, new MemoryStream(BitConverter.GetBytes((int)effect)));
        }

        private static DragDropEffects GetPreferredDropEffect(IDataObject dataObject)
        {
            var stream = dataObject.GetData(PreferredDropEffectFormat) as MemoryStream;
            if (stream == null || stream.Length < 4)
                return DragDropEffects.Copy;
            return (DragDropEffects)BitConverter.ToInt32(stream.ToArray(), 0);
        }
    }
}
