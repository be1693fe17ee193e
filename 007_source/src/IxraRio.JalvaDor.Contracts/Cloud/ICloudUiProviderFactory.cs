/*
 * Try-pattern lookup that returns false when no UI provider matches a connection.
 */
namespace JalvaDor.Contracts.Cloud
{
    public interface ICloudUiProviderFactory
    {
        bool TryGetProvider(CloudConnectionInfo connection, out ICloudUiProvider provider);
    }
}
