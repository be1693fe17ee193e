// Missing from the first commit: the constants the connection dialog and its provider name.
// ProviderName is the "ProjectType" metadata of the Azure ICloudUIProviderFactory (004 AzureCloudUIProviderFactory),
// which 008's CloudUIProviderService matches against the project's JalvaDor.ProjectType property.

internal enum ConnectionEditMode
{
    New,
    Update
}

internal static class AzureDefaults
{
    public const string ProviderName = "5B130074-52DF-477D-B72E-9135B359E9E2";
}

internal static class ProjectPropertyNames
{
    public const string CloudProviderName = "JalvaDor.ProjectType";
}
