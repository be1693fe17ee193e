// Missing from the first commit: the constants the connection dialog and its provider name.
// CloudProviderID = "Azure" is what the Azure provider's IAzureConnectionService.IsProjectValid accepts; ProjectType is the
// "ProjectType" metadata of the Azure ICloudUIProviderFactory (004 AzureCloudUIProviderFactory), which 008's
// CloudUIProviderService matches against the project's JalvaDor.ProjectType property.

internal enum ConnectionEditMode
{
    New,
    Update
}

internal static class AzureDefaults
{
    public const string ProviderName = "Azure";
    public const string ProjectType = "5B130074-52DF-477D-B72E-9135B359E9E2";

    // The ServiceName of the file shares' provider (the blobs' is "Blobs"): the public link menu factory keeps one
    // menu provider for each.
    public const string SecureServiceName = "Files";
}

internal static class ProjectPropertyNames
{
    public const string CloudProviderName = "CloudProviderID";
    public const string ProjectType = "JalvaDor.ProjectType";
}
