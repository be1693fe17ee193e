// A plain stand-in for wyDay.Controls.AutomaticUpdater (wyBuild's updater control, proprietary and served by no
// registry here): the members JalvaDor calls. It never starts wyUpdate: a check finds no update, so nothing is
// downloaded or installed and the application is never closed for an install.
using System;
using System.Windows.Controls;

namespace wyDay.Controls
{
    /// <summary>What the updater does when it checks.</summary>
    public enum UpdateType { Automatic, CheckAndDownload, OnlyCheck, DoNothing }

    /// <summary>Arguments of <see cref="AutomaticUpdater.BeforeInstalling"/>.</summary>
    public class BeforeArgs : EventArgs
    {
    }

    /// <summary>The updater control that sits in the main window.</summary>
    public class AutomaticUpdater : ContentControl
    {
        public UpdateType UpdateType { get; set; }

        public string wyUpdateLocation { get; set; }

        public int DaysBetweenChecks { get; set; }

        /// <summary>True when the application was started only to close for an update install; never, here.</summary>
        public bool ClosingForInstall => false;

        public event EventHandler CloseAppNow;

        public event BeforeHandler BeforeInstalling;

        public event EventHandler ClosingAborted;

        /// <summary>Checks for an update now; there is none: it says so in a message box and returns false.</summary>
        public bool ForceCheckForUpdate(bool recheck)
        {
            System.Windows.MessageBox.Show("You have the latest version.", "Check for Updates", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            return false;
        }
    }

    public delegate void BeforeHandler(object sender, BeforeArgs e);
}
