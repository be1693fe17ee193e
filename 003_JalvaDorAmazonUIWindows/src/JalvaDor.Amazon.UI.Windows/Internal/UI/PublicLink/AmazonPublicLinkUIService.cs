/*
 * Shows the public link dialog for a given retrieval configuration. The view is created directly,
 * has its imports filled, receives the configuration and is shown modally. Its owner is the
 * configuration's dialog owner when that is a WPF Window, and otherwise the shell's dialog owner
 * cast to Window. The dialog's result is ignored.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Amazon.Contracts.PublicLink.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using System.Windows;
using DirectoryCreation;

/// <summary>
/// An implementation of the <see cref="IAmazonPublicLinkUIService"/>.
/// </summary>
[Export(typeof(IAmazonPublicLinkUIService))]
internal sealed class AmazonPublicLinkUIService : IAmazonPublicLinkUIService
{
    #region Fields

    [Import]
    private IComponentCompositionService _compositionService = null;
    [Import]
    private IShellService _shellService = null;

    #endregion

    #region IAmazonPublicLinkUIService Members

    public void ShowPublicLinkUI(AmazonPublicLinkRetrievalConfiguration configuration)
    {
        var view = new PublicLinkView();
        _compositionService.SatisfyImportsOnce(view);
        view.SetConfiguration(configuration);
        view.Owner = 
            configuration.DialogOwner as Window ?? 
            (Window)_shellService.DialogOwner;
        view.ShowDialog();
    }

    #endregion

}
