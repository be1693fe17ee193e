namespace JalvaDor.Contracts.Cloud
{
    /// <summary>
    /// Creates edit connection ui providers per cloud connection type.
    /// </summary>
    public interface IEditOrCreateCloudConnectionUiProviderFactory
    {
        bool TryGetCreateCloudConnectionUiProvider(string cloudTypeId, out IEditOrCreateCloudConnectionUiProvider provider);
        bool TryGetEditCloudConnectionUiProvider(CloudConnectionInfo connection, out IEditOrCreateCloudConnectionUiProvider provider);
    }
}
