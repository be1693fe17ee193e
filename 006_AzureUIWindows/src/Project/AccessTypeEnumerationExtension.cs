/*
 * XAML markup extension that supplies the blob container public access levels as a list to bind
 * to. ProvideValue enumerates BlobContainerPublicAccessType and drops Unknown. It wraps each
 * remaining value in an EnumerationMember whose Description is that value converted to a string by
 * a BlobAccessLevelConverter.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using Microsoft.WindowsAzure.Storage.Blob;
using JalvaDor.Contracts.PropertyEditor;

namespace JalvaDor.Azure.UI.Windows.Project
{
    public class AccessTypeEnumerationExtension : MarkupExtension
    {
        private Type _value = typeof(BlobContainerPublicAccessType);

        private IPropertyValueConverter _property = new BlobAccessLevelConverter();

        public AccessTypeEnumerationExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Unknown is filtered out, so it never appears in the returned array of members.
            return Enum.GetValues(_value).Cast<BlobContainerPublicAccessType>()
                .Where(accessType => accessType != BlobContainerPublicAccessType.Unknown)
                .Select(this.CreateMember)
                .ToArray();
        }

        private string GetDescription(object value)
        {
            // A null result passes this cast; any other non-string result throws
            // InvalidCastException.
            return (string)this._property.ConvertTo(value, typeof(string));
        }

        private AccessTypeEnumerationExtension.EnumerationMember CreateMember(BlobContainerPublicAccessType accessType)
        {
            return new AccessTypeEnumerationExtension.EnumerationMember
            {
                Value = accessType,
                Description = this.GetDescription(accessType)
            };
        }

        public class EnumerationMember
        {
            public string Description
            {
                get;
                set;
            }

            public object Value
            {
                get;
                set;
            }
        }
    }
}
