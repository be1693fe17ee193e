// Missing from the first commit: the resource class behind Strings.* in the tables provider (AzureTablesProvider2);
// texts inferred from the call sites.
static class Strings
{
    public const string Provider_NullOrEmptyNamespaceMessage = "The table name must not be empty.";
    public const string Provider_NullEntityMessage = "The entity must not be null.";
    public const string Provider_NullEntitiesMessage = "The entity list must not be null.";
    public const string Provider_UnsupportedPropertyTypeMessage = "The property type is not supported.";
    public const string Provider_NamespaceTermSingular = "Table";
    public const string Provider_NamespaceTermPlural = "Tables";
    public const string Provider_EntityTermSingular = "Entity";
    public const string Provider_EntityTermPlural = "Entities";
    public const string FileSystemProvider_PublicLinkFallbackMessage = "{0}";
}
