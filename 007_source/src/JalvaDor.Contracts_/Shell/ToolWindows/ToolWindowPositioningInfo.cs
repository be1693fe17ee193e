namespace JalvaDor.Contracts.Shell.ToolWindows
{
    /// <summary>
    /// Provides information about tool window position.
    /// </summary>
    public struct ToolWindowPositioningInfo
    {
        /// <summary>
        /// Gets or sets the location of the dock area where tool window is positioned.
        /// </summary>
        public ToolWindowDockLocation DockLocation { get; set; }

        /// <summary>
        /// Gets or sets the tab index of the tool window.
        /// </summary>
        public int? TabIndex { get; set; }
    }
}
