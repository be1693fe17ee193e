using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Provider.UI
{
    /// <summary>
    /// Cloud UI provider.
    /// </summary>
    public interface ICloudUIProvider
    {
        /// <summary>
        /// Gets the solution item bound to this UI provider.
        /// </summary>
        ISolutionItem Item { get; }

        /// <summary>
        /// Adds cloud UI provided by this provider (UI).
        /// </summary>
        /// <param name="parent">The UI cloud explorer node the control should be parented to.</param>
        /// <param name="hidden">
        /// <c>True</c> if the control should be added in the hidden state, <c>False</c> otherwise.
        /// When the control is added in the hidden state any context menu opened for that control
        /// should be automatically closed.
        /// </param>
        void AddUI(ICloudExplorerNode parent, bool hidden = false);

        /// <summary>
        /// Removes the cloud UI from parent UI elements.
        /// </summary>
        void RemoveUI();

        /// <summary>
        /// Applies changes to the item.
        /// </summary>
        /// <param name="item">The item to get changes from.</param>
        /// <param name="needToReloadUI">
        /// <c>true</c> if the changes made to item require reloading UI; <c>false</c> otherwise.
        /// </param>
        void ApplyItemChanges(ISolutionItem item, out bool needToReloadUI);

        /// <summary>
        /// Gets a cloud explorer node provider associated with this cloud UI provider.
        /// </summary>
        ICloudExplorerNodeProvider CloudExplorerNodeProvider { get; }
    }
}
