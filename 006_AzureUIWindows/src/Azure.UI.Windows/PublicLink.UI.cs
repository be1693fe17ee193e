/*
 * Shows the public link dialog modally through the shell for the given retrieval configuration.
 */
using System.ComponentModel.Composition;
using App.Connections;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;

[Export(typeof(IAzurePublicLinkUIService))]
internal sealed class AzurePublicLinkUIService : IAzurePublicLinkUIService
{
    [Import]
    private IComponentCompositionService m_componentCompositionService;

    [Import]
    private IShellService m_shellService;

    public AzurePublicLinkUIService()
    {
    }

    public void ShowPublicLinkUI(AzurePublicLinkRetrievalConfiguration configuration)
    {
        // The dialog is built with new, so its imports are filled before the configuration is set
        // and before the shell shows it.
        var obj = new PublicLinkDialog();
        m_componentCompositionService.SatisfyImportsOnce(obj);
        obj.SetConfiguration(configuration);
        m_shellService.ShowModalDialog(new ShowDialogParameters()
        {
            Dialog = obj,
        }
        );
    }
}
