// Missing from the first commit: written from its callers.
using System.Collections.Generic;

namespace JalvaDor.Contracts.Projects
{
    public interface ISolutionFolder : ISolutionItem
    {
        IList<ISolutionItem> Items { get; }
        IEnumerable<ISolutionItem> DescendantItems { get; }
        IEnumerable<ISolutionItem> DescendantItemsAndSelf { get; }
    }
}
