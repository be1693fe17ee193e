// 008's lost resource classes SR and CloudUISR: the members their callers use, texts inferred from the call sites.
internal static class SR
{
    public const string Categories_Language = "Language";
    public const string PropertyStore_Cloud_PasswordManager_Protected = "Cloud/PasswordManager";
    public const string PropertyStore_Cloud_PasswordManager_Protected_Description = "Passwords.plist";
}

internal static class CloudUISR
{
    public const string CloudUIProviderComposition_TypeFullName = "JalvaDor.ProjectType";
    public const string CloudUIProviderFactory_MetadataKey_TypeFullName = "ProjectType";
}
