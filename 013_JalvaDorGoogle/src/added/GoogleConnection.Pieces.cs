// Added: the names a Google connection is kept under and the settings a provider is made with (missing from the
// first commit). The project type and its properties are those every connection of the workspace has
// ("JalvaDor.ProjectType", "ConnectionString"); the connection string keys are GoogleConnectionService's.
using JalvaDor.Contracts.Projects;

internal static class GoogleProjectProperty
{
    public const string Type = "JalvaDor.ProjectType";
    public const string Connection = "ConnectionString";
}

internal static class GoogleProviderDescriptor
{
    public const string ProviderType = "E0615683-938F-4512-8F68-B09CC4D25FEB";
}

internal static class GoogleConnectionDataServiceOptions
{
    /// <summary>The connection string keys kept when a connection string is made portable.</summary>
    public static readonly string[] WellKnownOptions = { "project_id", "access_key", "secret_key", "client_id", "client_secret", "use_ssl", "endpoint" };
}

internal sealed class GoogleFileSystemProviderConfiguration
{
    public IProject Project { get; set; }
}
