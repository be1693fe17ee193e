using System;
using System.Collections.Generic;
using System.IO;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// The breadcrumbs path service of local file system paths, which a BreadcrumbsControl uses when it is given none:
    /// the root (C:\, \\server\share\ or /) and then one item per directory.
    /// </summary>
    public class BreadcrumbsPathService : IBreadcrumbsPathService
    {
        private static readonly char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        public object[] GetBreadcrumbItemsFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new object[0];
            }
            var items = new List<object>();
            string root = Path.GetPathRoot(path);
            if (!string.IsNullOrEmpty(root))
            {
                items.Add(root);
                path = path.Substring(root.Length);
            }
            items.AddRange(path.Split(separators, StringSplitOptions.RemoveEmptyEntries));
            return items.ToArray();
        }

        public string GetPathFromBreadcrumbItem(object[] breadcrumbItems, int itemIndex)
        {
            string path = string.Empty;
            for (int i = 0; i <= itemIndex && i < breadcrumbItems.Length; i++)
            {
                path = i == 0 ? Convert.ToString(breadcrumbItems[i]) : Path.Combine(path, Convert.ToString(breadcrumbItems[i]));
            }
            return path;
        }
    }
}
