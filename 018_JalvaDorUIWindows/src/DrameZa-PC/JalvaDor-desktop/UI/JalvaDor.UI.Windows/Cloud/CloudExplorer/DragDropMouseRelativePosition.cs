/*
 * Defines where the mouse sits relative to a drop target: top, two middle halves, bottom, or
 * unknown.
 */
namespace JalvaDor.UI.Windows.Cloud.CloudExplorer
{
    public enum DragDropMouseRelativePosition
    {
        Top = 0,
        MiddleTop = 1,
        MiddleBottom = 2,
        Bottom = 3,
        Unknown = 4,
    }
}
