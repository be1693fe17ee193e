/*
 * Extends the shared connection service contract with a per-project validity check.
 */
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Ftp.Contracts.Connection
{
	public interface IFtpConnectionService : IConnectionService
	{
		bool IsProjectValid(IProject project);
	}
}
