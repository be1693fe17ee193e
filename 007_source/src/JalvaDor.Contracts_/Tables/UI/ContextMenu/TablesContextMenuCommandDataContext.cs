using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.UI.ContextMenu
{
    /// <summary>
    /// Tables context menu command data context.
    /// </summary>
    public class TablesContextMenuCommandDataContext
    {
        /// <summary>
        /// Gets or sets the project associated with this menu.
        /// </summary>
        public IProject Project { get; set; }
    }
}
