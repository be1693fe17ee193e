// Missing from the first commit: the text and key gesture of the file manager's public link menu.

internal static class AzureTextResources
{
    public const string PublicLinkUI_Command = "Public Link...";
}

internal static class KeyGestureDefaults
{
    public const string PropertiesKey = "Enter";
    public const string AlternateModifier = "Control";
}
