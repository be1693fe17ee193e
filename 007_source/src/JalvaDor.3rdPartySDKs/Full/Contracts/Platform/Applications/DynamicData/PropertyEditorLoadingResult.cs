/*
 * Carries an array of property items together with a title, a type title and annotations as plain
 * settable properties, and since nothing is initialized, each member is null until set.
 */
namespace JalvaDor.Contracts.PropertyEditor
{
	public class PropertyEditorLoadingResult
	{
		private PropertyItem[] _properties;
		private string _title;
		private string _typeTitle;
		private Annotations _annotations;
		public PropertyEditorLoadingResult()
		{
		}
		public PropertyItem[] Properties
		{
			get { return _properties; }
			set { _properties = value; }
		}
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		public string TypeTitle
		{
			get { return _typeTitle; }
			set { _typeTitle = value; }
		}
		public Annotations Annotations
		{
			get { return _annotations; }
			set { _annotations = value; }
		}
	}
}
