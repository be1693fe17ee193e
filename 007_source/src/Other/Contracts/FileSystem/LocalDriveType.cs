/*
 * Local drive categories, numbered from None at 0 through Ram at 5.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum LocalDriveType
    {
        None, //Unknown
        Fixed,
        CdRom,
        Removable,
        Network,
        Ram
    }
}
