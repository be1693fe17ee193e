/*
 * Serializable settings shape: a Settings root holding Item entries, each a string key and value,
 * with empty namespaces leaving element names unqualified.
 */
using System.Runtime.Serialization;

namespace JalvaDor.Core.Windows.Settings
{
	[DataContract(Namespace = "", Name = "Settings")]
	internal sealed class SettingsData
	{
        [DataMember]
		public SettingsItemData[] Items {get; set;}
	}

	[DataContract(Namespace = "", Name = "Item")]
	internal sealed class SettingsItemData
	{
	    [DataMember]
		public string Key {get; set;}

	    [DataMember]
		public string Value {get; set;}
	}
}
