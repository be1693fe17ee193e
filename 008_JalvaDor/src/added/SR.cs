// 008's lost resource classes SR and CloudUISR: the members their callers use, texts inferred from the call sites
// (the same texts as the ResourceStrings entries the other halves of their callers read).
internal static class SR
{
    public static readonly string PropertyStore_Cloud_PasswordManager_Protected = ResourceStrings.GetResourceText(461350714);
    public static readonly string PropertyStore_Cloud_PasswordManager_Protected_Description = ResourceStrings.GetResourceText(461350855);
}

internal static class CloudUISR
{
    public static readonly string CloudUIProviderComposition_TypeFullName = ResourceStrings.GetResourceText(461345638);
    public const string CloudUIProviderFactory_MetadataKey_TypeFullName = "ProjectType";
}
