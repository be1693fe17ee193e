using JalvaDor.Contracts.FileSystem.Provider;
using System.Collections.Generic;

namespace JalvaDor.Contracts.FileSystem.UI
{
    /// <summary>
    /// Provides data from a file system provider for UI components.
    /// </summary>
    public interface IFileSystemUIDataProvider
    {
        /// <summary>
        /// Gets the items for given items.
        /// </summary>
        /// <param name="locationID">The location id.</param>
        /// <param name="requiredProperties">The required node properties.</param>
        /// <returns>The items.</returns>
        IList<IFileSystemNode> GetItems(string locationID, FileSystemNodeProperties requiredProperties);

        /// <summary>
        /// Gets the additional columns.
        /// </summary>
        FileSystemUIAdditionalColumnInfo[] AdditionalColumns { get; }

        /// <summary>
        /// Gets a value indicating whether UI should provide a reference to the current location item.
        /// </summary>
        bool NeedToDisplayCurrentLocation { get; }

        /// <summary>
        /// Gets a value indicating whether UI should provide a reference to the parent item.
        /// </summary>
        bool NeedToDisplayParentItemReference { get; }

        /// <summary>
        /// Gets a value indicating whether UI should display the standard context menu items (e.g. copy, delete, rename, etc).
        /// </summary>
        bool NeedToDisplayStandardContextMenuItems { get; }

        /// <summary>
        /// Gets a value indicating whether files can be dropped into the UI or pasted from clipboard into the UI.
        /// </summary>
        bool CanDropOrPasteFiles { get; }

        /// <summary>
        /// Gets the default drag effect.
        /// </summary>
        string DefaultDragEffect { get; }
    }
}
