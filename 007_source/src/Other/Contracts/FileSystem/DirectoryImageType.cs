/*
 * Small directory icon variants for the open and closed states.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum DirectoryImageType
    {
        SmallIconOpen,
        SmallIconClosed
    }
}
