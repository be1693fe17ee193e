/*
 * Pair of connection ID and service ID describing one recent connection, both set only through the
 * constructor.
 */
namespace JalvaDor.Contracts.Cloud.RecentConnection
{
	public class RecentConnectionDescriptor
	{
		public RecentConnectionDescriptor(string connectionID, string serviceID)
		{
			this.ConnectionID = connectionID;
			this.ServiceID = serviceID;
		}

		public string ConnectionID { get; }
		public string ServiceID { get; }
	}
}
