/*
 * Same key and value layout as the general settings, but the root is named ShellSettings, so shell
 * settings serialize under their own root element.
 */
using System.Runtime.Serialization;

namespace JalvaDor.Core.Windows.Shell.Settings
{
	[DataContract(Namespace = "", Name = "ShellSettings")]
	internal sealed class ShellSettingsData
	{
        [DataMember]
		public ShellSettingsItemData[] Items {get; set;}
	}

	[DataContract(Namespace = "", Name = "Item")]
	internal sealed class ShellSettingsItemData
	{
	    [DataMember]
		public string Key {get; set;}

	    [DataMember]
		public string Value {get; set;}
	}
}
