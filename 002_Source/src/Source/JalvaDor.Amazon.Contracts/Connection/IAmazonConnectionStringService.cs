/*
 * Declares validation, parsing and building of connection strings over AmazonConnectionData.
 */
namespace JalvaDor.Amazon.Contracts.Connection
{
    public interface IAmazonConnectionStringService
    {
        bool IsConnectionStringValid(string connnectionString);
        AmazonConnectionData ParseConnectionString(string connectionString);
        string MakeConnectionString(AmazonConnectionData data);
    }
}
