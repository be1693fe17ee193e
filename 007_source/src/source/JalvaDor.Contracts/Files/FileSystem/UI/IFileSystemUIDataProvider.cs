/*
 * Supplies a file system UI with node lists for a location and with extra column definitions. Its
 * switches say what the panel shows, such as the current location, a parent item reference and
 * standard context menu items, and whether files may be dropped or pasted.
 */
using System.Collections.Generic;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
    public interface IFileSystemUIDataProvider
    {
        IList<IFileSystemNode> LoadFiles(string locationID, FileSystemNodeProperties requiredProperties);
		FileSystemUIAdditionalColumnInfo[] AdditionalColumns { get; }

        bool NeedToDisplayCurrentLocation { get; }
		bool NeedToDisplayParentItemReference { get; }
		bool NeedToDisplayStandardContextMenuItems { get; }
		bool CanDropOrPasteFiles { get; }
		string DefaultDragEffect { get; }
	}
}
