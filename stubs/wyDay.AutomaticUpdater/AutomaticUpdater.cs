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
        public bool Cancel { get; set; }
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

        public event EventHandler UpToDate;

        /// <summary>Checks for an update now; there is none: raises <see cref="UpToDate"/> and returns false.</summary>
        public bool ForceCheckForUpdate(bool recheck)
        {
            UpToDate?.Invoke(this, EventArgs.Empty);
            return false;
        }
    }

    public delegate void BeforeHandler(object sender, BeforeArgs e);
}
