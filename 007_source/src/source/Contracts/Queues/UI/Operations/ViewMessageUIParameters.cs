using JalvaDor.Contracts.Queues.Provider;

namespace JalvaDor.Contracts.Queues.UI.Operations
{
	public class ViewMessageUIParameters
	{
		/// <summary>
		/// Queue messages metadata
		/// </summary>
		public IQueueMessage Message
		{
			get;
			set;
		}

		/// <summary>
		/// To provide setup storage to capture defaults
		/// </summary>
		public string SettingsPrefix
		{
			get;
			set;
		}
	}
}
