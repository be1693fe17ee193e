/*
 * Project with an ETag that can clone itself, combining solution item and property group container
 * members.
 */
namespace JalvaDor.Contracts.Projects
{
    public interface IProject : ISolutionItem, IProjectPropertyGroupContainer
    {
        string ETag { get; }
        IProject Clone();
    }
}
