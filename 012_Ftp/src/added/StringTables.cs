// Missing from the first commit: the obfuscator's string tables of JalvaDor.Ftp.UI.Windows (their texts are lost).
// Keyed as the calls are; each text inferred from its call site.
using System.Collections.Generic;

internal static class EncryptedStrings
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // PropertiesServiceProvider: the property IDs and names, the text of several differing values.
        { 621652441, "Name" },
        { 621652434, "(multiple values)" },
        { 621652469, "Path" },
        { 621652462, "Modified" },
        { 621652364, "Date modified" },
        { 621652413, "Size" },
        // ImageResources: the resource base name and the image names in ImageResources.resx.
        { 621652581, "JalvaDor.Ftp.UI.Windows.ImageResources" },
        { 621652510, "FtpConnection" },
        { 621652490, "FtpCloud" },
        // FtpCloudConnectionUIProvider: the icon index appended to the assembly path.
        { 621652889, ",0" },
    };

    public static string Get(int key)
    {
        return Strings[key];
    }
}

internal static class k
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // EnumerationExtension: argument name, message, and the texts of the proxy types and TLS/SSL modes.
        { -2067163351, "enumType" },
        { -2067163358, "Type must be an enum." },
        { -2067163386, "None" },
        { -2067163365, "HTTP CONNECT" },
        { -2067163284, "FTP OPEN" },
        { -2067163295, "FTP SITE" },
        { -2067163270, "SOCKS4" },
        { -2067163319, "SOCKS4a" },
        { -2067163297, "SOCKS5" },
        { -2067163310, "FTP USER" },
        { -2067163225, "FTP double login" },
        { -2067163263, "Implicit TLS/SSL" },
        { -2067163216, "Explicit TLS/SSL" },
        // SshAuthenticationDialog: the window title, formatted with the request's name.
        { -2067164544, "SSH authentication {0}" },
    };

    public static string da(int key)
    {
        return Strings[key];
    }
}
