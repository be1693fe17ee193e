/*
 * Exposes a single read-only, untyped image for cloud support.
 */
namespace JalvaDor.Ftp.Contracts.UI
{
    public interface IFtpCloudSupportUiService
    {
        object CloudImage
        {
            get;
        }
    }
}
