/*
 * Returns a connection's UI provider directly, without a try-pattern success flag.
 */
namespace JalvaDor.Contracts.Cloud
{
    public interface ICloudUiProviderService
    {
        ICloudUiProvider GetCloudUiProvider(CloudConnectionInfo connection);
    }
}
