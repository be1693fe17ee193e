// Missing from the first commit: the name of the table entities' system timestamp property and the texts the table
// properties provider (TablePropertiesServiceProvider) shows.

internal static class CloudEntitySchemaProperties
{
    public const string TimestampPropertyName = "Timestamp";
}

internal static class TextResources
{
    public const string TableUI_PropertyEditor_EntityCacheMissing = "The properties of the selected entity are not loaded.";
    public const string BlobProperty_LastModified = "The time the entity was last modified.";
}
