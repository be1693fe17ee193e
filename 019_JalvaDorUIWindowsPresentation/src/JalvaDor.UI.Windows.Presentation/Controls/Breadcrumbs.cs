/*
 * Enumerates three sources from which a breadcrumbs path request can originate.
 */
namespace JalvaDor.UI.Windows.Presentation.Controls
{
	public enum BreadcrumbsPathRequestSourceType
	{
		PathEditor,
		BreadcrumbItem,
		Header
	}
}
