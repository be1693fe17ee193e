internal static partial class WindowsVersionCheck
{
    private static readonly bool isVistaOrLater;
    private static readonly bool detected;
    static WindowsVersionCheck()
    {
        System.OperatingSystem osVersion = System.Environment.OSVersion;
        // This is true only on a Win32NT platform that reports version 6.0 or higher; any other
        // platform gives false.
        isVistaOrLater = osVersion.Platform == System.PlatformID.Win32NT && osVersion.Version >= new System.Version(6, 0);
        if (IsSupported())
        {
            try
            {
                detected = Detect(osVersion);
            }
            catch
            {
                // Catching here keeps the static constructor from throwing, which would make every
                // later use of the type fail.
                detected = false;
            }
        }
    }
}
