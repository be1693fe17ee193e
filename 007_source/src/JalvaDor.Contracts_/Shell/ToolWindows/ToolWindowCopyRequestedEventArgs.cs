using System;

namespace JalvaDor.Contracts.Shell.ToolWindows
{
    /// <summary>
    /// Arguments for the <see cref="ToolWindowManager.CopyRequested"/> event.
    /// </summary>
    public class ToolWindowCopyRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the ID of the project in which the <see cref="ToolWindowManager.CopyRequested"/> event occured.
        /// </summary>
        public Guid ProjectID { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        public object[] Parameters { get; set; }
    }
}
