// The rest of MainMenuController's command adapter (NativeUI/UI.Windows/MainMenuController.cs): the controller tells the key
// bindings when a command's IsEnabled changed.
using System;

namespace App.Shell
{
    sealed partial class MainMenuController
    {
        private sealed partial class MenuItemCommandAdapter
        {
            public void RaiseCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
