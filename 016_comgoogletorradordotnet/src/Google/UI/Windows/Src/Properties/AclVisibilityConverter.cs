/*
 * Turns a GoogleAcl into display text, picking one table string when the ACL service reports it
 * publicly readable and another when not. Only string is a supported target, and conversion back
 * is not supported.
 */
using System;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Google.Contracts.AccessControl;

internal sealed class AclVisibilityConverter : IPropertyValueConverter
{
	private IGoogleAclService _aclService;

	public AclVisibilityConverter(IGoogleAclService aclService)
	{
		this._aclService = aclService;
	}

	public object ConvertTo(object value, Type destinationType)
	{
		if (destinationType != typeof(string))
		{
			throw new Exception();
		}
		GoogleAcl googleAcl = value as GoogleAcl;
		// Null or non-ACL values give an empty string.
		if (googleAcl == null)
		{
			return string.Empty;
		}
		if (!this._aclService.IsPubliclyReadable(googleAcl))
		{
			return StringTable.GetString(-2010399665);
		}
		return StringTable.GetString(-2010399658);
	}

	public bool CanConvertFrom
	{
		get
		{
			return false;
		}
	}

	public object ConvertFrom(object value)
	{
		throw new NotSupportedException();
	}
}
