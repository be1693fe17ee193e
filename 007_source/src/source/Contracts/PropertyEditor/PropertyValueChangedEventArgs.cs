/*
 * Carries the previous and the newly stored value of a property item after a change has been
 * accepted.
 */
using System;

namespace JalvaDor.Contracts.PropertyEditor
{
	public class PropertyValueChangedEventArgs : EventArgs
	{
		private object m_oldValue;
		private object m_newValue;

		public object OldValue
		{
			get{ return m_oldValue; }
			set{ m_oldValue=value; }
		}

		public object NewValue
		{
			get{ return m_newValue; }
			set{ m_newValue=value; }
		}
	}
}
