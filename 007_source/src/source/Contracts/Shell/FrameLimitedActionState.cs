namespace JalvaDor.Contracts.Shell
{
	public sealed class FrameLimitedActionState
	{
		/// <summary>
		/// Indicates that an asynchronous action has been scheduled.
		/// </summary>
		public volatile bool Busy;
	}
}
