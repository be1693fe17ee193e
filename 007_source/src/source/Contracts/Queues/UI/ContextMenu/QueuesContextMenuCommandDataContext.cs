/*
 * Wraps a single settable project reference as a command data context.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Queues.UI.ContextMenu
{
	public class QueuesContextMenuCommandDataContext
	{
		public IProject Project
		{
			get;
			set;
		}
	}
}
