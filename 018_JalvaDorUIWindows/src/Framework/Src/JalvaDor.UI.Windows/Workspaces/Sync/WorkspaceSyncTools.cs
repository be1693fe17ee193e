/*
 * Presents workspace synchronization UI and exposes a small set of read-only UI properties for the
 * shared-directory sync service. The public Show methods pass their work to ShellService.Invoke,
 * where a new wizard or conflict UI is created, set up with the caller's parameters and run. The
 * two private conflict-resolution methods show a dialog owned by a given window and return the
 * user's choice, or null on cancel. The class implements IReadOnlyProperties itself, and
 * GetSharedDirectorySyncServiceUIProperties returns this instance, so the indexer is that property
 * bag.
 */
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Workspace.Sync.UI;
using JalvaDor.Framework.Globalization;
using Localization = JalvaDor.Framework.Globalization.Localization;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(IWorkspaceSyncUIService))]
    internal sealed class WorkspaceSyncUIService : IWorkspaceSyncUIService, IReadOnlyProperties
    {
        #region Dependencies

        [Import]
        private IShellService ShellService { get; set; }

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        [Import]
        private ISynchronizedStorageService SynchronizedStorageService { get; set; }

        [Import]
        private IMessageBoxService MessageBox { get; set; }

        #endregion

        #region IWorkspaceSyncUIService

        public void ShowSyncOptionsUI(WorkspaceSyncOptionsUIParameters parameters)
        {
            // Creation, composition, setup and Run all happen inside the delegate, so the whole
            // wizard lifetime runs wherever the shell service executes it.
            ShellService.Invoke(() =>
                {
                    var wizard = new SyncWorkspaceWizard();
                    this.ComponentCompositionService.SatisfyImportsOnce(wizard);

                    wizard.Setup(parameters);
                    wizard.Run();
                });
        }

        public void ShowSyncConflictUI(WorkspaceSyncConflictUIParameters parameters)
        {
            ShellService.Invoke(() =>
                {
                    var ui = new SyncConflictUI();
                    // Imports are filled before Setup so the conflict UI can use its injected
                    // services while being prepared.
                    this.ComponentCompositionService.SatisfyImportsOnce(ui);

                    ui.Setup(parameters);
                    ui.Run();
                });
        }

        private ConfirmationChoice? ShowSharedDataSetConflictResolutionUI(ConfirmationModel parameters, Window owner)
        {
            var ui = new ConfirmationDialog();
            ui.SetModel(parameters);
            ui.Owner = owner;
            // Result is cleared before showing, so a choice left on the model from an earlier use
            // is not read back.
            parameters.Result = null;

            // A false dialog result means cancel and gives null. Otherwise the model's Result is
            // read with Value, so the dialog must have set a choice or an exception follows.
            if (ui.ShowDialog().Value == false) return null;

            ConfirmationChoice result = ui.GetModel().Result.Value;
            return result;
        }

        private ConfirmationChoice? ShowSharedDevicesConflictResolutionUI(ConfirmationModel parameters, Window owner)
        {
            var ui = new SyncConflictDialog();
            // Unlike the data-set variant, this dialog receives the model through Setup, but
            // cancel and result handling are the same.
            ui.Setup(parameters);
            ui.Owner = owner;
            parameters.Result = null;

            if (ui.ShowDialog().Value == false) return null;

            ConfirmationChoice result = ui.GetModel().Result.Value;
            return result;
        }


        public bool ShowSharedDirectoryConfigurationUI(SharedDirectoryConfigurationParameters parameters)
        {
            bool success = true;

            ShellService.Invoke(() =>
                {
                    SharedDirectoryConfigurationWizard wizard = new SharedDirectoryConfigurationWizard();
                    wizard.Setup(parameters);
                    wizard.Run();

                });
            return success;
        }

        #endregion

        #region IReadOnlyProperties

        public IReadOnlyProperties GetSharedDirectorySyncServiceUIProperties()
        {
            return this;
        }

        /// <summary>
        /// Names are matched against the SDSServiceUIProperties constants; a string switch in C#
        /// compares ordinally and is case-sensitive.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                // Null or empty names return null, as do names that match none of the cases below.
                if (string.IsNullOrEmpty(propertyName)) return null;

                switch (propertyName)
                {
                    case JalvaDor.Contracts.Workspace.Sync.UI.SDSServiceUIProperties.SelectedFolderCaption:
                        return Localization.SharedDirectorySelectedFolder;

                    case JalvaDor.Contracts.Workspace.Sync.UI.SDSServiceUIProperties.SelectedFolderImage:
                        return Icons.SDSIcon16x16;

                    case JalvaDor.Contracts.Workspace.Sync.UI.SDSServiceUIProperties.FailoverLevel:
                        return 5;

                }
                return null;
            }
        }
        #endregion
    }
}
