/*
 * Extends the general connection service for Google: checking a project, getting connection data
 * from it, building a connection string from that data, and deriving an actual string from a
 * universal one.
 */
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Google.Contracts.Connection
{
  public interface IGoogleConnectionService : IConnectionService
  {
    bool IsProjectValid(IProject project);

    GoogleConnectionData GetConnectionData(IProject project);

    string MakeConnectionString(GoogleConnectionData data);

    string GetActualConnectionStringFromUniversal(string universalConnectionString, bool excludeInternalSettings = true);
  }
}
