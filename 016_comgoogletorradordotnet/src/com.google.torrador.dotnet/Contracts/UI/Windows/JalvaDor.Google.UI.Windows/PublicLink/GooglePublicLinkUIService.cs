using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Google.Contracts.PublicLink.UI;

/// <summary>
/// Provides user interface for managing Google Cloud public links.
/// </summary>
[Export(typeof(IGooglePublicLinkUIService))]
internal sealed class GooglePublicLinkUIService : IGooglePublicLinkUIService
{
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IShellService shellService;

    /// <summary>
    /// Shows public link UI.
    /// </summary>
    /// <param name="configuration">
    /// A public link retrieval configuration.
    /// </param>
    public void ShowPublicLinkUI(GooglePublicLinkRetrievalConfiguration configuration)
    {
        App.PublicLinks.PublicLinkWindow dialog = new App.PublicLinks.PublicLinkWindow();
        compositionService.SatisfyImportsOnce(dialog);

        dialog.SetRetrievalConfiguration(configuration);

        shellService.ShowModalDialog(new ShowDialogParameters
        {
            Dialog = dialog
        });
    }
}
