// Missing from the first commit: the implementation of IFtpSecurityUIService, which the connection pool, the FTPS
// certificate check and the client certificate handler import. Each prompt comes from a connection's thread and is
// shown modally on the UI thread: the server certificate warning (SslCertificateWarningWindow), the client certificate
// choice (the framework's certificate chooser, as no chooser window is in the first commit) and the SSH
// keyboard-interactive prompts (SshAuthenticationDialog).
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Interop;
using FtpConnectionUI;
using JalvaDor.Ftp.Contracts.UI;
using Rebex.Net;
using SshAuthenticationPrompts;

[Export(typeof(IFtpSecurityUIService))]
internal sealed class FtpSecurityUIService : IFtpSecurityUIService
{
    public void ShowFtpSslVerifierUI(FtpSslVerifierUIArgs args)
    {
        InvokeOnUIThread(owner =>
        {
            var window = new SslCertificateWarningWindow { Owner = owner };
            window.SetArgs(args);
            window.ShowDialog();
        });
    }

    public void ShowFtpSslRequestHandlerUI(FtpRequestHandlerUIArgs args)
    {
        InvokeOnUIThread(owner =>
        {
            var certificates = new X509Certificate2Collection(args.InputCertificates.Select(c => c.X509).ToArray());
            var handle = owner != null ? new WindowInteropHelper(owner).Handle : IntPtr.Zero;
            var selected = X509Certificate2UI.SelectFromCollection(certificates, "Client certificate",
                "The server asks for a client certificate. Choose the certificate to send.", X509SelectionFlag.SingleSelection, handle);
            args.Accepted = selected.Count > 0;
            args.Certificate = args.Accepted ? args.InputCertificates.First(c => c.X509.Thumbprint == selected[0].Thumbprint) : null;
        });
    }

    public void ShowSftpAuthRequestUI(SshAuthenticationRequestEventArgs args)
    {
        InvokeOnUIThread(owner =>
        {
            var dialog = new SshAuthenticationDialog { Owner = owner };
            dialog.Request(args);
            if (dialog.ShowDialog() != true)
            {
                args.Cancel = true;
            }
        });
    }

    private static void InvokeOnUIThread(Action<Window> show)
    {
        var application = Application.Current;
        application.Dispatcher.Invoke(() => show(application.MainWindow));
    }
}
