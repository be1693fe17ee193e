/*
 * Exposes a read-only, untyped image for a cloud explorer connection.
 */
using JalvaDor.Contracts.UI;


namespace JalvaDor.Ftp.Contracts.UI
{
    public interface IFtpCloudConnectionUiService
    {
        object CloudExplorerConnectionImage
        {
            get;
        }
    }
}
