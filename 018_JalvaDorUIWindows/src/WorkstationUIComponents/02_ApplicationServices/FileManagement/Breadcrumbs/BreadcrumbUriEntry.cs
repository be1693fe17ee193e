namespace JalvaDor.UI.Windows.FileManagement.Breadcrumbs
{
    using System;
    using JalvaDor.Contracts.Files.FileSystem.Provider;

    /// <summary>
    /// Represents a single, stateless item representation in the breadcrumb bar.
    /// </summary>
    public class BreadcrumbUriEntry
    {
        private IFileSystemNode _node;
        private string _itemTitle;
        private object _itemImage;
        private bool _isTrailingItem;

        /// <summary>
        /// Initializes a new <see cref="BreadcrumbUriEntry"/> using the given parameters.
        /// </summary>
        /// <param name="node">Node of this Entry.</param>
        public BreadcrumbUriEntry(IFileSystemNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            this.Node = node;
        }

        /// <summary>
        /// Gets the <see cref="Node"/> path to populate the breadcrumbs with.
        /// </summary>
        public IFileSystemNode Node
        {
            get
            {
                return this._node;
            }

            private set
            {
                this._node = value;
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed in the breadcrumb button.
        /// </summary>
        public string ItemTitle
        {
            get
            {
                return this._itemTitle;
            }

            set
            {
                this._itemTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets an optional image to be displayed in the breadcrumb button.
        /// </summary>
        public object ItemImage
        {
            get
            {
                return this._itemImage;
            }

            set
            {
                this._itemImage = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the trailing item
        /// which does not contain a drop-down toggle button.
        /// </summary>
        public bool IsTrailingItem
        {
            get
            {
                return this._isTrailingItem;
            }

            set
            {
                this._isTrailingItem = value;
            }
        }
    }
}
