/*
 * A property with a settable string name and a settable string value.
 */
namespace JalvaDor.Contracts.Projects
{
    public interface IProjectProperty
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
