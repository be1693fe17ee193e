namespace JalvaDor.Contracts.Shell
{
	public sealed class FrameLimitedActionState
	{
		/// <summary>
		/// Indicates that an asynchronous action has been scheduled.
		/// </summary>
		public volatile bool Busy;

		private System.Action action;
		private System.Threading.SynchronizationContext context;

		/// <summary>
		/// Binds the action that follows state changes; it runs on the caller's synchronization context (the UI thread).
		/// </summary>
		public void Start(System.Action action)
		{
			this.action = action;
			context = System.Threading.SynchronizationContext.Current;
		}

		/// <summary>
		/// Schedules the action once; changes made before it runs are shown by that one run.
		/// </summary>
		public void StateChanged()
		{
			if (Busy)
				return;
			Busy = true;
			System.Threading.SendOrPostCallback run = _ =>
			{
				Busy = false;
				action?.Invoke();
			};
			if (context != null)
				context.Post(run, null);
			else
				run(null);
		}
	}
}
