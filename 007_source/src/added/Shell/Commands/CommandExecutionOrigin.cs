// Missing from the first commit: written from its callers.
namespace JalvaDor.Contracts.Shell.Commands
{
    public enum CommandExecutionOrigin { Undefined, Menu, PopupMenu, KeyGesture, KeyboardShortcut, MenuOrToolBar }
}
