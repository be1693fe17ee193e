// Missing from the first commit: written from its callers.
using System;

namespace JalvaDor.Contracts.Projects
{
    public interface ISolutionItem
    {
        Guid ID { get; }
        string Name { get; set; }
        ISolutionItem Parent { get; set; }
        Annotations Annotations { get; }
    }
}
