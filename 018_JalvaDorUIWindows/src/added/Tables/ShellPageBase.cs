// Missing from the first commit: the base of the table browser (TableBrowserView), written from what it overrides
// and calls: a selectable data grid page (SelectableGridBase) whose items are known by their name.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dialogs
{
    internal abstract class ShellPageBase : SelectableGridBase
    {
        /// <summary>The column that holds the item names; the selection anchor is set in it.</summary>
        protected abstract DataGridColumn GetNameColumn();

        /// <summary>The name of an item (what identifies it across reloads).</summary>
        protected abstract object GetItemName(object item);

        protected abstract bool AreItemsEqual(object first, object second);

        /// <summary>Builds the page's menus once its content is initialized.</summary>
        public virtual void OnInitializedBuildMenus()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            InitializeViewBindings();
            OnInitializedBuildMenus();
        }

        /// <summary>The item of the grid row under a point of the grid.</summary>
        protected object HitTestForDataGridRow(Point point)
        {
            return GetItemUnderPoint(point);
        }

        protected override DataGridColumn GetColumnForAnchor()
        {
            return GetNameColumn();
        }

        protected override object GetAnchorItem(object item)
        {
            return GetItemName(item);
        }

        protected override bool IsSameAnchorItem(object item, object anchorItem)
        {
            return AreItemsEqual(GetItemName(item), anchorItem);
        }
    }
}
