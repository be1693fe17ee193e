/*
 * Offers a drop-down for an ACL's public-read setting. The constructor asks the ACL service
 * whether the given ACL is publicly readable and lists it beside a clone with that setting
 * flipped, so the host can swap one ACL for the other.
 */
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Google.Contracts.AccessControl;

internal sealed class AclPublicReadEditor : IPropertyValueEditor
{
	public AclPublicReadEditor(IGoogleAclService aclService, GoogleAcl acl)
	{
		// A null acl leaves DropDownItems null.
		if (acl != null)
		{
			if (aclService.IsPubliclyReadable(acl))
			{
				object[] items = new GoogleAcl[]
				{
					acl,
					aclService.MakePubliclyReadable(acl.Clone(), false)
				};
				this.SetDropDownItems(items);
			}
			else
			{
				object[] items = new GoogleAcl[]
				{
					aclService.MakePubliclyReadable(acl.Clone(), true),
					acl
				};
				this.SetDropDownItems(items);
			}
		}
	}

	public PropertyValueEditorMode Mode
	{
		get
		{
			return PropertyValueEditorMode.DropDown;
		}
	}

	public void ShowModalUi()
	{
	}

	public IPropertyValueEditorHost Host
	{
		get
		{
			return this._host;
		}
		set
		{
			this._host = value;
		}
	}

	public object[] DropDownItems
	{
		get
		{
			return this._dropDownItems;
		}
	}

	private void SetDropDownItems(object[] value)
	{
		this._dropDownItems = value;
	}

	private IPropertyValueEditorHost _host;

	private object[] _dropDownItems;
}
