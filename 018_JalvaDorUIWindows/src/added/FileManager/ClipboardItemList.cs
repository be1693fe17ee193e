// The listed nodes of a FileSystemView as a sortable, filterable collection view (the view's clipboardItems).
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace Dialogs
{
    partial class FileSystemView
    {
    private sealed class ClipboardItemList : ListCollectionView, ISortableCollectionView
    {
        private readonly FileSystemView owner;
        private readonly ObservableCollection<IFileSystemNode> underlyingItems;
        private ColumnSelection sortCriteria;
        private EventHandler sortChanged;

        public ClipboardItemList(FileSystemView owner, ObservableCollection<IFileSystemNode> items, ColumnSelection sortCriteria)
            : base(items)
        {
            this.owner = owner;
            underlyingItems = items;
            this.sortCriteria = sortCriteria;
            AddSortChangedHandler(delegate { owner.ApplySort(); });
        }

        public FileSystemView Owner
        {
            get { return owner; }
        }

        public ObservableCollection<IFileSystemNode> UnderlyingItems
        {
            get { return underlyingItems; }
        }

        public ColumnSelection SortCriteria
        {
            get { return sortCriteria; }
            set
            {
                if (sortCriteria == value)
                    return;
                sortCriteria = value;
                sortChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void AddSortChangedHandler(EventHandler handler)
        {
            sortChanged += handler;
        }

        public void RemoveSortChangedHandler(EventHandler handler)
        {
            sortChanged -= handler;
        }
    }
}
}
