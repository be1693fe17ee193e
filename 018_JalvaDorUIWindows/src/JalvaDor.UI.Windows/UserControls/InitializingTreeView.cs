/*
 * A WPF TreeView that tracks whether it is between BeginInit and EndInit, exposing that flag
 * through a public query method.
 */
using System.Windows.Controls;


namespace Dialogs
{
    internal sealed class InitializingTreeView : TreeView
    {

        private bool isInitializing = false; // Define a flag to indicate whether we're initializing


        public InitializingTreeView()
        {

        }

        public bool IsInitializing()
        {
            return this.isInitializing;
        }

        private void IsInitializing(bool value)
        {
            this.isInitializing = value;
        }

        public override void BeginInit()
        {
            base.BeginInit();
            // Set after base.BeginInit, so the flag is still false during that call.
            this.IsInitializing(true);
        }

        public override void EndInit()
        {
            base.EndInit();
            // Cleared after base.EndInit, so anything that call triggers still sees true.
            this.IsInitializing(false);
        }

    }
}
