/*
 * Holds project property groups and reads or writes a single property by name as a string.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Projects
{
    public interface IProjectPropertyGroupContainer
    {
        IList<IProjectPropertyGroup> PropertyGroups { get; }
        string GetProperty(string propertyName);
        void SetProperty(string propertyName, string propertyValue);
    }
}
