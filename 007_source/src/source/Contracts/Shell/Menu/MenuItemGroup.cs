/*
 * Groups menu item commands under a name with an integer priority; the array is stored and
 * returned as given, not copied.
 */
namespace JalvaDor.Contracts.Shell.Menu
{
	public class MenuItemGroup
	{
		private string		m_name;
		private MenuItemCommand[] m_itemCommands;
		private int			m_priority;

		public string Name
		{
			get{ return m_name; }
			set{ m_name=value; }
		}

		public MenuItemCommand[] ItemCommands
		{
			get{ return m_itemCommands; }
			set{ m_itemCommands=value; }
		}

		public int Priority
		{
			get{ return m_priority; }
			set{ m_priority=value; }
		}
	}
}
