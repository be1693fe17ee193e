// Missing from the first commit: written from its implementer (018 ToolWindowTabHeader).
namespace JalvaDor.Contracts.Shell.ToolWindows
{
    /// <summary>The header of a tool window's tab: its image and title.</summary>
    public interface IToolWindowTabHeader
    {
        object Image { get; set; }
        string Title { get; }
    }
}
