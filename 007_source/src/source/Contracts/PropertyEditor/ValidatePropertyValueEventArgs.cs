/*
 * Carries the value in place and the proposed value to validation handlers; IsValid holds their
 * verdict, and false cancels the pending assignment.
 */
using System;

namespace JalvaDor.Contracts.PropertyEditor
{
	public class ValidatePropertyValueEventArgs : EventArgs
	{
		private object m_currentValue;
		private object m_newValue;
		private bool m_isValid;

		public object CurrentValue
		{
			get{ return m_currentValue; }
			set{ m_currentValue=value; }
		}

		public object NewValue
		{
			get{ return m_newValue; }
			set{ m_newValue=value; }
		}

		public bool IsValid
		{
			get{ return m_isValid; }
			set{ m_isValid=value; }
		}
	}
}
