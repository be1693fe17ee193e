/*
 * Builds the UI objects for bulk file operations. Each method creates a new window or control and
 * has the composition service fill its imports. It then hands over the agent, controller or
 * parameters and returns the result as a plain object. Directory creation first asks every
 * registered factory for a UI. It builds its own default only when none of them supplies one.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using Dialogs;

namespace App.Shell
{
  [Export(typeof(IFileBulkOperationsUIService))]
  internal sealed class BulkOperationsUIService : IFileBulkOperationsUIService
  {
    [Import]
    private IComponentCompositionService _componentCompositionService;

    public BulkOperationsUIService(

      )
    {
    }

    /// <summary>
    /// Two overloads build the same progress window type: this one attaches an agent, and the one
    /// below sets a controller.
    /// </summary>
    public object GetBulkOperationUI(IFileBulkOperationAgent fileBulkOperationAgent)
    {
      BulkOperationProgressWindow fileBulkOperationAgentUI = new BulkOperationProgressWindow();
      // Imports are filled before the agent is attached, so the window's imported members are
      // already set when AttachOperationAgent runs.
      this._componentCompositionService.SatisfyImportsOnce((object) fileBulkOperationAgentUI);
      fileBulkOperationAgentUI.AttachOperationAgent(fileBulkOperationAgent);
      return (object) fileBulkOperationAgentUI;
    }

    public object GetBulkOperationUI(IFileBulkOperationController fileBulkOperationController)
    {
      BulkOperationProgressWindow fileBulkOperationAgentUI = new BulkOperationProgressWindow();
      this._componentCompositionService.SatisfyImportsOnce((object) fileBulkOperationAgentUI);
      fileBulkOperationAgentUI.SetController(fileBulkOperationController);
      return (object) fileBulkOperationAgentUI;
    }

    public object GetUniformBulkCopyOrMoveUI(UniformBulkCopyOrMoveParameters p)
    {
      BulkCopyOrMoveWindow orMoveUi = new BulkCopyOrMoveWindow();
      this._componentCompositionService.SatisfyImportsOnce((object) orMoveUi);
      orMoveUi.SetParameters(p);
      return (object) orMoveUi;
    }

    public object GetRenameUI(RenameFileListBuilderParameters p)
    {
      RenameFileListUI renameUi = new RenameFileListUI();
      this._componentCompositionService.SatisfyImportsOnce((object) renameUi);
      // StartOperation is called here, so the returned rename UI has already begun its operation.
      renameUi.StartOperation(p);
      return (object) renameUi;
    }

    public object GetDirectoryCreationUI(DirectoryCreationParameters p)
    {
      // The first factory whose TryGetUI returns true wins, in the order that ResolveAll yields
      // the factories.
      foreach (IDirectoryCreationUIFactory resolveAll in this._componentCompositionService.ResolveAll<IDirectoryCreationUIFactory>())
      {
        object result;
        if (resolveAll.TryGetUI(p, out result))
          return result;
      }
      // This default is reached only when no factory supplied a UI, including when none are
      // registered.
      DirectoryCreationUI directoryCreationUi = new DirectoryCreationUI();
      this._componentCompositionService.SatisfyImportsOnce((object) directoryCreationUi);
      directoryCreationUi.StartOperation(p);
      return (object) directoryCreationUi;
    }

    public object GetDirectoryCreationPendingUI(IFileBulkOperationController fileBulkOperationController)
    {
      // The pending view uses BulkOperationProgressWindow2 rather than the
      // BulkOperationProgressWindow used by the controller overload of GetBulkOperationUI.
      BulkOperationProgressWindow2 directoryCreationPendingUi = new BulkOperationProgressWindow2();
      this._componentCompositionService.SatisfyImportsOnce((object) directoryCreationPendingUi);
      directoryCreationPendingUi.SetController(fileBulkOperationController);
      return (object) directoryCreationPendingUi;
    }
  }
}
