// Added: the annotation keys of Google file operations (missing from the first commit).
internal static class GoogleFileOperationAnnotations
{
    /// <summary>A copy inside a bucket keeps the source object's ACL.</summary>
    public const string PreserveAcl = "Google.PreserveAcl";
}
