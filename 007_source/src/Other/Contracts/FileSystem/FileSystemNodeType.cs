/*
 * Node kind: None, File or Container, with None as the default value 0.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum FileSystemNodeType
    {
        None,
        File,
        Container
    }
}
