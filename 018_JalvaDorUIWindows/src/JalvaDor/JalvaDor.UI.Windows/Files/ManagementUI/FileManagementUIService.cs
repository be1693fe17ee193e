/*
 * Builds a new file management control for each request, injects its dependencies and then wires
 * up its panels.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.ManagementUI;
using Dialogs;


namespace App.Shell
{
	[
		Export(typeof(IFileManagementUIService))
	]
	internal sealed class FileManagementUIService : IFileManagementUIService
	{
		#region IFileManagementUIService
		
		public IFileManagementUI GetFileManagementUI()
		{
			var ui = new FileManagementControl();
			// Imports are satisfied before WireUpPanels runs, so wiring can rely on injected
			// members.
			m_CompositionService.SatisfyImportsOnce(ui);
			ui.WireUpPanels();
			return ui;
		}
		#endregion


		#region Dependencies

		[Import]
		private IComponentCompositionService m_CompositionService;
		#endregion
	}
}
