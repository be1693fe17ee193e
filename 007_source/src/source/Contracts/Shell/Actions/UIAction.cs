/*
 * Describes a shell action's display state and reports changes and use through events. Setting
 * IsChecked to a new value raises CheckedChanged, Execute raises Executed, and UpdateState hands
 * the action to an optional callback given at construction so it can refresh the state.
 */
using System;

namespace JalvaDor.Contracts.Shell.Actions
{
	public class UIAction
	{
		private string				m_displayText;
		private string				m_toolTip;
		private object				m_image;
		private bool				m_isEnabled;
		private bool				m_canBeChecked;
		private bool				m_isChecked;
		private EventHandler		m_checkedChanged;
		private EventHandler		m_executed;
		private readonly Action<UIAction> m_updateStateArgsAction;

		public UIAction()
		{
			// Enabled by default; the callback constructor chains here, so both constructors start
			// enabled.
			IsEnabled = true;
		}

		public UIAction( Action<UIAction> updateStateAction )
			: this()
		{
			m_updateStateArgsAction = updateStateAction;
		}

		public string DisplayText
		{
			get{ return m_displayText; }
			set{ m_displayText=value; }
		}

		public string ToolTipText
		{
			get{ return m_toolTip; }
			set{ m_toolTip=value; }
		}

		public object Image
		{
			get{ return m_image; }
			set{ m_image=value; }
		}

		public bool IsEnabled
		{
			get{ return m_isEnabled; }
			set{ m_isEnabled=value; }
		}

		public bool CanBeChecked
		{
			get{ return m_canBeChecked; }
			set{ m_canBeChecked=value; }
		}

		public bool IsChecked
		{
			get{ return m_isChecked; }
			set
			{
				// Reassigning the same value returns early, so CheckedChanged fires only on a real
				// change.
				if( m_isChecked == value )
					return;

				m_isChecked=value;
				m_checkedChanged?.Invoke( this , EventArgs.Empty );
			}
		}

		public event EventHandler CheckedChanged
		{
			add{ m_checkedChanged = (EventHandler) Delegate.Combine(m_checkedChanged,value); }
			remove{ m_checkedChanged = (EventHandler) Delegate.Remove(m_checkedChanged,value); }
		}

		public void Execute()
		{
			m_executed?.Invoke( this , EventArgs.Empty );
		}

		public event EventHandler Executed
		{
			add{ m_executed = (EventHandler) Delegate.Combine(m_executed,value); }
			remove{ m_executed = (EventHandler) Delegate.Remove(m_executed,value); }
		}

		public void UpdateState()
		{
			// Does nothing when the parameterless constructor was used, since the callback is then
			// null.
			m_updateStateArgsAction?.Invoke( this );
		}
	}
}
