/*
 * Defines the two list display modes: simple and details.
 */
namespace Dialogs
{
    internal enum ViewMode
    {
        Simple = 0,
        Details = 1,
    }
}
