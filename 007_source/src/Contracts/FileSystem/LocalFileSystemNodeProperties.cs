/*
 * Mask for extra local-only node data: None is 0 and DriveInfo is bit 0, value 1.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum LocalFileSystemNodeProperties
    {
        None,
        DriveInfo = (1 << 0)
    }
}
