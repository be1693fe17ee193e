/*
 * Event data for an executed menu item command, carrying a data context object, a
 * CommandExecutionOrigin value and a KeyGestureInfo, all plain settable properties with no
 * validation or defaults beyond those of their types.
 */
using System;
using JalvaDor.Contracts.Shell.Commands;
using JalvaDor.Contracts.Shell.KeyGesture;

namespace JalvaDor.Contracts.Shell.Menu
{
	public class MenuItemCommandExecutedEventArgs : EventArgs
	{
		private object				m_dataContext;
		private CommandExecutionOrigin	m_origin;
		private KeyGestureInfo		m_originKeyGesture;

		public object DataContext
		{
			get{ return m_dataContext; }
			set{ m_dataContext=value; }
		}

		public CommandExecutionOrigin Origin
		{
			get{ return m_origin; }
			set{ m_origin=value; }
		}

		public KeyGestureInfo OriginKeyGesture
		{
			get{ return m_originKeyGesture; }
			set{ m_originKeyGesture=value; }
		}
	}
}
