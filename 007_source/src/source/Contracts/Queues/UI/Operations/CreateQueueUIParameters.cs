using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Queues.UI.Operations
{
	public class CreateQueueUIParameters
	{
		/// <summary>
		/// Project scoping information to be used for unmanaged querues
		/// </summary>
		public IProject Project
		{
			get;
			set;
		}

		/// <summary>
		/// New queue name
		/// </summary>
		public string NewQueueName
		{
			get;
			set;
		}
	}
}
