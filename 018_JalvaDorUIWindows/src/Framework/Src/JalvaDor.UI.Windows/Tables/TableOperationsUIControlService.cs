/*
 * Shows table-related dialogs modally and reports whether the user confirmed. Both methods follow
 * the same path: create the dialog, fill its imports, pass in the parameters, show it through the
 * shell, then reduce the nullable result to a bool.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Tables.UI.Operations;
using System.ComponentModel.Composition;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(ITableOperationsUIControlService))]
    internal sealed class TableOperationsUIControl : ITableOperationsUIControlService
    {
        #region Dependencies

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        [Import]
        private IShellService ShellService { get; set; }

        #endregion

        #region ITableOperationsUIControlService

        public bool ShowCreateNamespaceUI(CreateNamespaceUIParameters parameters)
        {
            var createNamespace = new NamespaceDialog();
            this.ComponentCompositionService.SatisfyImportsOnce(createNamespace);

            // Setup runs after composition so it can use the dialog's imported services.
            createNamespace.Setup(parameters);
            var result = this.ShellService.ShowModalDialog(new ShowDialogParameters { Dialog = createNamespace });
            // A null result and false both give false; only an explicit true counts as success.
            bool success = result.HasValue && result.Value == true;
            return success;
        }

        public bool ShowCreateOrEditEntityUI(CreateOrEditEntityUIParameters parameters)
        {
            var createEntity = new EntityPropertyEditorWindow();
            this.ComponentCompositionService.SatisfyImportsOnce(createEntity);

            // One window handles both creating and editing an entity; the parameters passed here
            // tell it which.
            createEntity.SetEditParameters(parameters);
            var result = this.ShellService.ShowModalDialog(new ShowDialogParameters { Dialog = createEntity });
            bool success = result.HasValue && result.Value == true;
            return success;
        }

        #endregion
    }
}
