/*
 * Exposes the list of properties in one project property group.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Projects
{
    public interface IProjectPropertyGroup
    {
        IList<IProjectProperty> Properties { get; }
    }
}
