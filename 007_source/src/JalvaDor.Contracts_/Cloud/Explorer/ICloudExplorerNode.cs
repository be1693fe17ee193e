using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.Cloud.Explorer
{
    /// <summary>
    /// Cloud explorer node.
    /// </summary>
    public interface ICloudExplorerNode
    {
        /// <summary>
        /// Gets the node unique ID.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Gets the node type.
        /// </summary>
        CloudExplorerNodeType Type { get; }

        /// <summary>
        /// Gets the solution item assoacited with this node.
        /// If this value is <c>null</c> this node is not associated with any solution item.
        /// </summary>
        ISolutionItem SolutionItem { get; }

        /// <summary>
        /// Gets the provider the specified node was loaded from.
        /// </summary>
        ICloudExplorerNodeProvider Provider { get; }

        /// <summary>
        /// Gets the button caption.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the image to display.
        /// </summary>
        /// <value>
        /// <para>Image to display or <c>null</c> is no image should be displayed.</para>
        /// <para>
        /// Type of the image depends on the underlying UI framework.
        /// For example it could be a <see cref="System.Windows.Media.ImageSource"/> when using a WPF platform.
        /// </para>
        /// </value>
        object Image { get; }


        string IconReference { get; }







        /// <summary>
        /// Gets the menu items to display when node is selected.
        /// </summary>
        MenuItemGroup MenuItems { get; }

        /// <summary>
        /// Gets the set of context menu groups.
        /// </summary>
        /// <remarks>
        /// The opened context menu must always contain the <see cref="MenuItems"/>.
        /// </remarks>
        MenuItemGroup[] ContextMenuItemGroups { get; }

        /// <summary>
        /// Gets a value which is equals to <c>true</c> if the tree folder represented by the node is closed; <c>false</c> otherwise.
        /// </summary>
        bool InitiallyDisplayAsLeaf { get; }
    }
}
