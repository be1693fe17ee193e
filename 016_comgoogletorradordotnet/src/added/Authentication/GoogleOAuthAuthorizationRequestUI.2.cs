// Missing from the first commit: the rest of GoogleOAuthAuthorizationRequestUI
// (src/Google/UI/Windows/Src/Authentication/Export/GoogleOAuthAuthorizationRequestUI.cs): the sign-in window, shown
// over the shell's window; the request's parameters come back with the last page's title and text.
using System.Windows;
using CloudConnection;
using JalvaDor.Google.Contracts.Authentication.UI;

internal sealed partial class GoogleOAuthAuthorizationRequestUI
{
    private void ShowAuthorizationUIDialog(GoogleOAuthUserAuthorizationRequestParameters parameters)
    {
        var dialog = new OAuthAuthorizationDialog { Owner = shellService.DialogOwner as Window };
        componentCompositionService.SatisfyImportsOnce(dialog);
        dialog.SetParameters(parameters);
        dialog.ShowDialog();
    }
}
