/*
 * Result of loading a properties editor: the property items, a title, a type title and
 * annotations.
 */
namespace JalvaDor.Contracts.PropertiesEditor
{
	public class PropertiesEditorLoadingResult
	{
		public PropertiesEditorLoadingResult() { }

		public PropertyItem[] Properties { get; set; }
		public string Title { get; set; }
		public string TypeTitle { get; set; }
		public Annotations Annotations { get; set; }
	}
}
