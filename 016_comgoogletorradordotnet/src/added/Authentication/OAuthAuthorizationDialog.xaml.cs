// Missing from the first commit: the code-behind of the OAuth2 sign-in window. It opens the request's page; after each
// page it keeps the page's title and text in the request's parameters, and closes once the request's matcher says the
// page ends the sign-in (Google's out-of-band page is titled "Success code=...").
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using JalvaDor.Google.Contracts.Authentication.UI;

namespace CloudConnection
{
    internal sealed partial class OAuthAuthorizationDialog : Window
    {
        private GoogleOAuthUserAuthorizationRequestParameters _parameters;

        public OAuthAuthorizationDialog()
        {
            InitializeComponent();
        }

        public void SetParameters(GoogleOAuthUserAuthorizationRequestParameters parameters)
        {
            _parameters = parameters;
            Browser.Navigate(parameters.RequestUri);
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            object document = Browser.Document;
            if (document == null)
                return;

            _parameters.DocumentTitle = Read(document, "title") as string;
            object body = Read(document, "body");
            _parameters.DocumentContent = body == null ? null : Read(body, "innerText") as string;

            if (_parameters.DocumentMatcher != null && _parameters.DocumentMatcher(_parameters.DocumentTitle, _parameters.DocumentContent))
                DialogResult = true;
        }

        // The HTML document of the browser is a COM object: its properties are read by name.
        private static object Read(object target, string property) =>
            target.GetType().InvokeMember(property, BindingFlags.GetProperty, null, target, null);
    }
}
