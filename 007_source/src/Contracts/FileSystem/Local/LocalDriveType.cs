/*
 * Kinds of local drive reported by ILocalDriveInfo; None is 0, so it is the default value.
 */
namespace JalvaDor.Contracts.FileSystem.Local
{
	public enum LocalDriveType
	{
		None = 0,
        Fixed = 1,
		CDRom = 2,
		Removable = 3,
		Network = 4,
		Ram = 5
	}
}
