/*
 * Alternative item source for a file system UI: it returns nodes for a location id, extra columns
 * and a default drag effect, along with flags for showing the current location, a parent entry and
 * the standard context menu items, and for whether dropping or pasting files is allowed.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.FileSystem.UI
{
    public interface IFileSystemUiDataProvider
    {
        IList<IFileSystemNode> GetItems(string locationId);
        FileSystemUiAdditionalColumnInfo[] AdditionalColumns { get; }
        bool NeedToDisplayCurrentLocation { get; }
        bool NeedToDisplayParentItemReference { get; }
        bool NeedToDisplayStandardContextMenuItems { get; }
        bool CanDropOrPasteFiles { get; }
        string DefaultDragEffect { get; }
    }
}
