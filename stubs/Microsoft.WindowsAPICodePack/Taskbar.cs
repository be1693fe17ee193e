// A plain stand-in for the taskbar part of Microsoft's Windows API Code Pack (served by no registry here): the
// members JalvaDor calls. It reports no taskbar support, so the jump list and the taskbar progress are left alone.
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>The Code Pack's shell namespace, which the project names in a using directive.</summary>
    internal static class ShellNamespace
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>The jump list of the application's taskbar button.</summary>
    public static class JumpList
    {
        /// <summary>Whether this Windows has jump lists; not here.</summary>
        public static bool IsAvailable => false;
    }

    /// <summary>The taskbar button of a window.</summary>
    public sealed class TaskbarManager
    {
        public static bool IsPlatformSupported => false;

        public static TaskbarManager Instance { get; } = new TaskbarManager();

        /// <summary>Shows a progress on the window's taskbar button; without taskbar support, nothing.</summary>
        public void SetProgressValue(int currentValue, int maximumValue, Window window)
        {
        }
    }
}
