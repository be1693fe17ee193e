using System.IO;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;
using JalvaDor.UI.Windows.Utilities.Native.Types;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Defines the type of path the <see cref="BreadcrumbsPathService" /> 
	/// provides.
	/// </summary>
	public enum BreadcrumbsPathRequestType
	{
		/// <summary>
		/// Provides the root directories on the machine (ex. C:, D:, etc).
		/// </summary>
        Root,
		/// <summary>
		/// Provides an entire file system path to a root directory.
		/// </summary>
        Path
	}

	/// <summary>
	/// Converts between textual paths and the items shown as breadcrumbs.
	/// </summary>
	public interface IBreadcrumbsPathService
	{
		/// <summary>
		/// Splits the given path into breadcrumb items.
		/// </summary>
		/// <param name="path">The path to split.</param>
		/// <returns>The breadcrumb items of the path.</returns>
		object[] GetBreadcrumbItemsFromPath(string path);

		/// <summary>
		/// Builds the path leading to the breadcrumb item at the given index.
		/// </summary>
		/// <param name="breadcrumbItems">The breadcrumb items.</param>
		/// <param name="itemIndex">The index of the last item to include.</param>
		/// <returns>The path made of the items.</returns>
		string GetPathFromBreadcrumbItem(object[] breadcrumbItems, int itemIndex);
	}

}
