/*
 * Declares the connection string operations: checking and parsing a string into
 * AzureConnectionData, building a string back from data, validating data, converting a universal
 * string, and supplying development account data.
 */
namespace JalvaDor.Azure.Contracts.Connection
{
	public interface IAzureConnectionStringService
	{
		bool IsConnectionStringValid(string connnectionString);
		AzureConnectionData ParseConnectionString(string connectionString);

		string MakeConnectionString(AzureConnectionData data);
		string ValidateConnectionData(AzureConnectionData connectionData);
		string GetActualConnectionStringFromUniversal(string universalConnectionString, bool excludeInternalSettings = true);
		AzureConnectionData GetDevelopmentAccountData();
	}
}
