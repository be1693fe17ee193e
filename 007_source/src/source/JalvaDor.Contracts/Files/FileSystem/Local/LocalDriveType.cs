/*
 * Kinds of local drive; None is the zero value.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    public enum LocalDriveType
    {
        None,
		Fixed,
		CDRom,
		Removable,
		Network,
		Ram
	}
}
