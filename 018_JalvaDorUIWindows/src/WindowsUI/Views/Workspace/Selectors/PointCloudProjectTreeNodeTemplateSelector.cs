/*
 * Chooses between two settable templates for each item: the search-result template for nodes
 * flagged IsSearchResult, and the default one otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dialogs
{
    internal sealed class SearchResultTemplateSelector : DataTemplateSelector
    {
        private DataTemplate projectItemTemplate;
        private DataTemplate searchProjectItemTemplate;

        /// <summary>
        /// Project item template.
        /// </summary>
        public DataTemplate DefaultTemplate
        {
            get { return projectItemTemplate; }
            set { projectItemTemplate = value; }
        }

        /// <summary>
        /// Project search item template.
        /// </summary>
        public DataTemplate SearchResultTemplate
        {
            get { return searchProjectItemTemplate; }
            set { searchProjectItemTemplate = value; }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                // A null item gets no template instead of failing the cast below.
                return null;
            }

            // Any non-null item must be a FileSystemNode, because this unchecked cast throws
            // InvalidCastException for other types.
            if (((FileSystemNode)item).IsSearchResult)
            {
                return SearchResultTemplate;
            }

            return DefaultTemplate;
        }
    }
}
