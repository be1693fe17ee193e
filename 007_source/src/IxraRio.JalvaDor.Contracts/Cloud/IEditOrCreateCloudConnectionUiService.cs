/*
 * Gets edit-or-create UI providers: by cloud type id when creating a connection, and by the
 * existing connection when editing one.
 */
namespace JalvaDor.Contracts.Cloud
{
    public interface IEditOrCreateCloudConnectionUiService
    {
        IEditOrCreateCloudConnectionUiProvider GetCreateCloudConnectionUiProvider(string cloudTypeId);
        IEditOrCreateCloudConnectionUiProvider GetEditCloudConnectionUiProvider(CloudConnectionInfo connection);
    }
}
