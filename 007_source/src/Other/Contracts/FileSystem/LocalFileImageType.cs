/*
 * Local image kinds; SmallIcon is the only member.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum LocalFileImageType
    {
        SmallIcon
    }

}
