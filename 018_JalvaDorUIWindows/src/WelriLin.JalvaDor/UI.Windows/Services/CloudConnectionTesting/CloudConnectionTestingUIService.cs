/*
 * Runs a cloud connection test in a modal window owned by the caller's UIOwner and returns the
 * window's result.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Connection.Testing;

namespace App.Shell
{
    [Export(typeof(ICloudConnectionTestingUIService))]
    internal sealed class CloudConnectionTestingUIService : ICloudConnectionTestingUIService
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        public CloudConnectionTestingResult ShowConnectionTestingUI(CloudConnectionTestingParameters parameters)
        {
            var dialog = new Dialogs.ConnectionTestWindow();
            dialog.SetParameters(parameters);
            this.compositionService.SatisfyImportsOnce(dialog);

            // The cast throws when UIOwner is not a WPF Window. A null UIOwner passes and leaves
            // the window without an owner.
            dialog.Owner = (System.Windows.Window)parameters.UIOwner;

            dialog.ShowDialog();

            // The result is read after ShowDialog returns, once the window has closed.
            return dialog.GetResult();
        }
    }
}
