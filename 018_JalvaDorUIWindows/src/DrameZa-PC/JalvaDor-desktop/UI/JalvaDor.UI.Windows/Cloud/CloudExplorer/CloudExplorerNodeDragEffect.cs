/*
 * Defines the effect a dragged cloud explorer node can have: none, move or copy.
 */
namespace JalvaDor.UI.Windows.Cloud.CloudExplorer
{
    public enum CloudExplorerNodeDragEffect
    {
        None = 0,
        Move = 1,
        Copy = 2,
    }
}
