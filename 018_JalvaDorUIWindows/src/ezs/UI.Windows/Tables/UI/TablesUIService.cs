/*
 * Builds a fresh tables window on every call, composes its imports, initializes it and returns it
 * as ITablesUI.
 */
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Tables.UI;
using System.ComponentModel.Composition;

namespace App.Shell
{
    [Export(typeof(ITablesUIService))]
    sealed class TablesUIServiceProvider : ITablesUIService
    {
        [Import]
        private JalvaDor.Contracts.ComponentModel.Composition.IComponentCompositionService compositionService;

        public TablesUIServiceProvider()
        {
        }

        public ITablesUI GetTablesUI()
        {
            var tablesUI = new Dialogs.TablesWindow();
            // Composition must come before Initialize so the window's imports are available when
            // it sets itself up.
            this.compositionService.SatisfyImportsOnce(tablesUI);

            tablesUI.Initialize();
            return tablesUI;
        }
    }
}
