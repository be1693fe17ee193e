/*
 * Exported through MEF as the service that shows the OAuth user-authorization request.
 * ShowRequestAuthorizationUI does not open the dialog itself; it wraps ShowAuthorizationUIDialog,
 * with the caller's parameters, in a delegate and passes that to the imported shell service's
 * Invoke.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Google.Contracts.Authentication;
using JalvaDor.Google.Contracts.Authentication.UI;
using System.ComponentModel.Composition;

[Export(typeof(IGoogleOAuthUserAuthorizationRequestUIService))]
internal sealed partial class GoogleOAuthAuthorizationRequestUI : IGoogleOAuthUserAuthorizationRequestUIService
{
    [Import]
    private IComponentCompositionService componentCompositionService;

    [Import]
    private IShellService shellService;

    public GoogleOAuthAuthorizationRequestUI()
    {
    }

    public void ShowRequestAuthorizationUI(GoogleOAuthUserAuthorizationRequestParameters parameters)
    {
        shellService.Invoke(() => {
            ShowAuthorizationUIDialog(parameters);
        });
    }
}
