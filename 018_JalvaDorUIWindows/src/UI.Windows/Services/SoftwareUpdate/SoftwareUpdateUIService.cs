/*
 * Wires an AutomaticUpdater into the shell and reacts to its install lifecycle. Configure must run
 * before the other methods, because it stores the updater they use and subscribes the event
 * handlers. When the updater closes the app to install, BeforeInstalling warns the user and
 * acquires an application lifetime from the shell. If that close is then aborted, the lifetime is
 * revoked at idle priority, an install flag file is deleted and the app restarts. CloseAppNow
 * shuts the application down, and AddHelpMenuItem adds a Help entry that forces an update check.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Threading;

using JalvaDor.Contracts.SoftwareUpdate;
using wyDay.Controls;

using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Contracts.Shell;
using JalvaDor.Windows.Contracts.UI.MessageBox;

using Properties = JalvaDor.UI.Windows.Properties;

namespace App.Shell
{
    [Export(typeof(ISoftwareUpdateUiService))]
    [Export]
    internal sealed class AutomaticUpdateService : ISoftwareUpdateUiService
    {
        [Import]
        private IShellResourceLocationService resourceLocationService = null;

        [Import]
        private IMessageBoxService messageBoxService = null;

        [Import]
        private IShellService shellService = null;

        /// <summary>
        /// This field is null until Configure runs, so ShowCheckForUpdatesUI needs Configure to
        /// have been called first.
        /// </summary>
        private AutomaticUpdater updater = null;
        /// <summary>
        /// The field is true between the acquire in BeforeInstalling and the revoke. Because of it,
        /// an aborted close revokes only a lifetime that was actually acquired.
        /// </summary>
        private bool shutdownLifetimeAcquired = false;
        
        public void Configure(AutomaticUpdater updater)
        {
            this.updater = updater;
            updater.UpdateType = UpdateType.OnlyCheck;

            var wyUpdateLocation = resourceLocationService.InstallationDirectoryPath;
            // The result is the installation directory path joined with .JalvaDor\wyUpdate.exe.
            wyUpdateLocation = Path.Combine(wyUpdateLocation, @".JalvaDor\wyUpdate.exe");
            updater.wyUpdateLocation = wyUpdateLocation;
            
            updater.DaysBetweenChecks = 7;

            updater.CloseAppNow += updater_CloseAppNow;
            updater.BeforeInstalling += updater_BeforeInstalling;
            updater.ClosingAborted += updater_ClosingAborted;
        }

        private void updater_ClosingAborted(object sender, EventArgs e)
        {
            // The revoke is queued at ApplicationIdle, so it runs on the UI thread after pending
            // dispatcher work has finished.
            if (shutdownLifetimeAcquired)
                Application.Current.Dispatcher.BeginInvoke(new Action(ShutdownLifetimeRevoker), DispatcherPriority.ApplicationIdle);
        }

        private void updater_BeforeInstalling(object sender, BeforeArgs e)
        {
            // Only a close for install shows the message and acquires the lifetime. Other installs
            // pass through untouched.
            if (updater.ClosingForInstall)
            {
                messageBoxService.Show(Properties.Resources.UpdateClosingMessage, Properties.Resources.UpdateTitle, MessageBoxUIButton.OK, MessageBoxUIImage.Information);

                shellService.AcquireApplicationLifetime();
                shutdownLifetimeAcquired = true;
            }
        }

        private void updater_CloseAppNow(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
        
        public void ShowCheckForUpdatesUI()
        {
            this.updater.ForceCheckForUpdate(true);
        }

        public void AddHelpMenuItem(IMainMenuService mainMenuService)
        {
            var checkForUpdatesCommand = new MenuItemCommand
            {
                Text = Properties.Resources.CheckForUpdates
            };
            checkForUpdatesCommand.Executed += checkForUpdatesCommand_Executed;

            var helpMenuItemGroup = new MenuItemGroup
            {
                Priority = 10,
                ItemCommands = new[]
                {
                    checkForUpdatesCommand,
                }
            };

            // The group goes into the standard Help part with priority 10, while the About group
            // uses 50.
            mainMenuService.AddMenuItemGroup(StandardMainMenuPartIDs.Help, helpMenuItemGroup);
        }

        private void ShutdownLifetimeRevoker()
        {
            shellService.RevokeApplicationLifetime();
            shutdownLifetimeAcquired = false;

            // Remove "Stay closed" update flag file (it only applies once if it exists).
            try
            {
                var updatesFlagFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                updatesFlagFilePath = Path.Combine(updatesFlagFilePath, @".JalvaDor\install.flg");

                // Any file error is swallowed, so the restart below still happens.
                if (File.Exists(updatesFlagFilePath))
                    File.Delete(updatesFlagFilePath);
            }
            catch { }

            // The WinForms Application.Restart shuts down this instance and starts a new one.
            System.Windows.Forms.Application.Restart();
        }

        private void checkForUpdatesCommand_Executed(object sender, MenuItemCommandExecutedEventArgs e)
        {
            ShowCheckForUpdatesUI();
        }
    }
}
