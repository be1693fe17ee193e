// The rest of FileOpenHelper (DrameZa-PC/.../FileOpenHelper.cs): PathNavigator opens a web address or a path with
// it, by the program the user chose for the address's scheme where Windows keeps that choice, else by the shell.
internal sealed partial class FileOpenHelper
{
    public void Open(string path)
    {
        RunOpenCommand(path);
    }

    /// <summary>Windows keeps the user's choice of program per scheme (UserChoice) since Windows Vista.</summary>
    private static bool CanUseUserAssociations()
    {
        System.OperatingSystem os = System.Environment.OSVersion;
        return os.Platform == System.PlatformID.Win32NT && os.Version.Major >= 6;
    }
}
