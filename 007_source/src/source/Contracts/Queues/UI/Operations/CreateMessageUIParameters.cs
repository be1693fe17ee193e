namespace JalvaDor.Contracts.Queues.UI.Operations
{
	public class CreateMessageUIParameters
	{
		/// <summary>
		/// Gets or sets the remaining time after which the message will be automatically
		/// deleted from the queue. When not specified, uses the default of 7 days.
		/// </summary>
		public int? TTL
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the delay after the creation of the message after which the
		/// message becomes visible in the queue. Even though the message metadata
		/// will be returned to you when you create the message, the message will
		/// not be immediately visible in the queue. This allows for some propagation
		/// lag so the message will not be available in the queue for a given period
		/// of time when you receive ACK for its creation. Defaults to 10 seconds,
		/// unless overridden.
		/// </summary>
		public int? Delay
		{
			get;
			set;
		}

		/// <summary>
		/// Message content to be sent
		/// </summary>
		public string Content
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
