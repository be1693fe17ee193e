/*
 * Holds one named, categorized value for a property editor and routes every change to it through
 * validation and notification. Assigning Value compares old and new with AreEqual, lets
 * ValidateValue handlers veto, then stores the value and raises ValueChanged followed by
 * PropertyChanged for Value. DisplayValue wraps Value through the optional ValueConverter, so
 * edits made as text go through the same path. The other settings are stored as given, with no
 * side effects.
 */
using System;
using System.ComponentModel;

namespace JalvaDor.Contracts.PropertyEditor
{
	public class PropertyItem : INotifyPropertyChanged
	{
		private string	m_id;
		private string	m_name;
		private string	m_description;
		private string	m_category;
		private object	m_value;
		private EventHandler <PropertyValueChangedEventArgs> m_valueChanged;
		private EventHandler <ValidatePropertyValueEventArgs> m_valueValidating;
		private bool	m_isEditable;
		private IPropertyValueConverter m_valueConverter;
		private IPropertyValueEditor	m_valueEditor;
		private object	m_tag;

		public string ID
		{
			get{ return m_id; }
			set{ m_id=value; }
		}

		public string Name
		{
			get{ return m_name; }
			set{ m_name=value; }
		}

		public string Description
		{
			get{ return m_description; }
			set{ m_description=value; }
		}

		public string Category
		{
			get{ return m_category; }
			set{ m_category=value; }
		}

		public object Value
		{
			get{ return m_value; }
			set
			{
				// Equal values end the setter early, so no validation runs and neither event
				// fires.
				if( AreEqual( m_value , value ) )
					return;

				if( m_valueValidating != null )
				{
					ValidatePropertyValueEventArgs args = new ValidatePropertyValueEventArgs();
					args.CurrentValue	= m_value;
					args.NewValue		= value;
					// Validity starts true, so a handler vetoes only by setting it false; all
					// handlers share this one args object, so the last one to set it decides.
					args.IsValid		= true;
					m_valueValidating.Invoke( this , args );

					// If the change was vetoed we are done.
					if( !args.IsValid )
						return;
				}

				object oldValue = m_value;
				m_value = value;

				m_valueChanged?.Invoke( this,
					new PropertyValueChangedEventArgs
					{
						NewValue = m_value ,
						OldValue = oldValue
					} );

				OnPropertyChanged( nameof( Value ) );
			}
		}

		/// <summary>
		/// References that are the same, or both null, count as equal; differing nullness or
		/// runtime type counts as different; only strings get a value comparison. For example, two
		/// separate boxed ints holding 5 return false, so assigning one over the other still runs
		/// validation and both events.
		/// </summary>
		private static bool AreEqual( object o1 , object o2 )
		{
			// ReSharper disable PossibleUnintendedReferenceComparison
			if( o1 == o2 )
				return true;
			// ReSharper restore PossibleUnintendedReferenceComparison

			// If only one of them is null they are not equal.
			if( o1 == null || o2 == null )
				return false;

			// If the types are not the same we know they are different.
			if( o1.GetType() != o2.GetType() )
				return false;

			if( o1 is string s1 && o2 is string s2 && String.Equals( s1 , s2 , StringComparison.Ordinal ) )
				return true;

			return false;
		}

		public object DisplayValue
		{
			get
			{
				if( ValueConverter == null )
					return Value;

				// With a converter, the raw value is converted to string for display.
				return ValueConverter.ConvertTo( Value , typeof( string ) );
			}
			set
			{
				// Both branches assign through Value, so converted input still passes the equality
				// check, validation and change events.
				if( ValueConverter == null )
					Value = value;
				else
					Value = ValueConverter.ConvertFrom( value );
			}
		}

		public event EventHandler <PropertyValueChangedEventArgs> ValueChanged
		{
			add{ m_valueChanged = (EventHandler <PropertyValueChangedEventArgs>) Delegate.Combine(m_valueChanged,value); }
			remove{ m_valueChanged = (EventHandler <PropertyValueChangedEventArgs>) Delegate.Remove(m_valueChanged,value); }
		}

		public event EventHandler <ValidatePropertyValueEventArgs> ValidateValue
		{
			add{ m_valueValidating = (EventHandler <ValidatePropertyValueEventArgs>) Delegate.Combine(m_valueValidating,value); }
			remove{ m_valueValidating = (EventHandler <ValidatePropertyValueEventArgs>) Delegate.Remove(m_valueValidating,value); }
		}

		public bool IsEditable
		{
			get{ return m_isEditable; }
			set{ m_isEditable=value; }
		}

		public IPropertyValueConverter ValueConverter
		{
			get{ return m_valueConverter; }
			set{ m_valueConverter=value; }
		}

		public IPropertyValueEditor ValueEditor
		{
			get{ return m_valueEditor; }
			set{ m_valueEditor=value; }
		}

		public object Tag
		{
			get{ return m_tag; }
			set{ m_tag=value; }
		}

		private void OnPropertyChanged( string propertyName )
		{
			PropertyChanged?.Invoke( this , new PropertyChangedEventArgs( propertyName ) );
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
