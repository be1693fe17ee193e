// Missing from the first commit: written from its callers.
namespace JalvaDor.Contracts.Shell.ToolWindows
{
    public enum ToolWindowDockLocation { Document, Left, Right, LeftTop, RightTop, DockedLeftBottom }
}
