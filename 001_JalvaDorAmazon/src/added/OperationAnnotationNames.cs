// Missing from the first commit: the annotation names and values the Amazon deletion list builder reads from its
// parameters (DeletionFileListBuilderParameters.Annotations). Nothing sets them yet, so a deletion is recursive
// and takes the current objects, as the builder does by default.
internal static class OperationAnnotationNames
{
    /// <summary>Whether the folders left by the deletion are removed too (<see cref="OperationAnnotationValues.RecursiveOff"/> keeps them).</summary>
    public const string Recursive = "Amazon.Delete.Recursive";

    /// <summary>A flag: delete only the versions the node IDs name.</summary>
    public const string VersionsOnly = "Amazon.Delete.VersionsOnly";
}

internal static class OperationAnnotationValues
{
    public const string RecursiveOff = "Off";
}
