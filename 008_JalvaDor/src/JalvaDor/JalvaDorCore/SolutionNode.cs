/*
 * A solution tree node that is both an item and a folder. It carries a parent, a name, a GUID and
 * annotations, and owns a mutable list of child items. The descendant properties walk the tree
 * lazily in depth-first preorder, descending into every child that is itself a folder.
 */
using System.Collections.Generic;
using System.Diagnostics;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Projects;

internal class SolutionNode : ISolutionFolder, ISolutionItem
{
    /// <summary>
    /// Nothing in this class sets Parent when an item is added to Items.
    /// </summary>
    private ISolutionItem parent;
    private string name;
    private System.Guid id;
    private readonly JalvaDor.Contracts.Annotations annotations = new JalvaDor.Contracts.Annotations();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<ISolutionItem> items = new List<ISolutionItem>();

    public SolutionNode()
    {
    }

    public virtual ISolutionItem Parent
    {
        get { return parent; }
        set { parent = value; }
    }

    public virtual string Name
    {
        get { return name; }
        set { name = value; }
    }

    public System.Guid ID
    {
        get { return id; }
        set { id = value; }
    }

    public JalvaDor.Contracts.Annotations Annotations
    {
        get { return annotations; }
    }


    public IList<ISolutionItem> Items
    {
        get { return items; }
    }

    /// <summary>
    /// Each child is yielded before its own descendants. Because enumeration is lazy, changing
    /// Items during a walk makes the List enumerator throw.
    /// </summary>
    public IEnumerable<ISolutionItem> DescendantItems
    {
        get
        {
            foreach (ISolutionItem item in items)
            {
                yield return item;
                ISolutionFolder folder = item as ISolutionFolder;
                if (folder != null)
                {
                    foreach (ISolutionItem descendant in folder.DescendantItems)
                        yield return descendant;
                }
            }
        }
    }

    /// <summary>
    /// The node itself comes first, followed by the same order as DescendantItems.
    /// </summary>
    public IEnumerable<ISolutionItem> DescendantItemsAndSelf
    {
        get
        {
            yield return this;
            foreach (ISolutionItem item in DescendantItems)
                yield return item;
        }
    }
}
