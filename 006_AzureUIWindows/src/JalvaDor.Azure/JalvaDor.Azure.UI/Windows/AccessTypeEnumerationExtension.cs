/*
 * Gives XAML an array of items, one for each value of the blob container public access enum.
 * ProvideValue reads the values in declaration order and wraps each one via
 * ConvertToEnumerationMember, which pairs the raw value with display text from the converter.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using Microsoft.WindowsAzure.Storage.Blob;
using JalvaDor.Contracts.PropertiesEditor;

namespace JalvaDor.Azure.UI.Windows
{
	public class AccessTypeEnumerationExtension : MarkupExtension
	{
		private Type _enumType = typeof(BlobContainerPublicAccessType);
		private IPropertyValueConverter _propertyValueConverter = new PropertyValueConverter();

		public AccessTypeEnumerationExtension()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Cast boxes each value as object so Select can use the method group.
			return Enum.GetValues(this._enumType).Cast<object>().Select(this.ConvertToEnumerationMember).ToArray();
		}

		private string ConvertToString(object v)
		{
			return (string)this._propertyValueConverter.ConvertTo(v, typeof(string));
		}

		private EnumerationMember ConvertToEnumerationMember(object e)
		{
			return new EnumerationMember { Value = e, Description = ConvertToString(e)};
		}
        
		/// <summary>
		/// Value holds the enum value for binding, and Description holds the text shown to the
		/// user.
		/// </summary>
		public class EnumerationMember
		{
			string _Description;
            
			public string Description
			{
				get { return this._Description; }
				set { this._Description = value; }
			}

			object _Value;

			public object Value
			{
				get { return this._Value; }
				set { this._Value = value; }
			}
		}
	}
}
