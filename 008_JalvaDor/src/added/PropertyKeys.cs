// Missing from the first commit: the annotation keys of the bulk file operations, written from their callers.
internal static class PropertyKeys
{
    /// <summary>Size of the source file (long), set by the list builders.</summary>
    public const string FileSize = "FileSize";
    /// <summary>Attributes of the source node (FileSystemNodeAttributes), for the node made at the target.</summary>
    public const string NodeAttributes = "NodeAttributes";
    /// <summary>Source container of a duplicated folder.</summary>
    public const string TargetFolderBadgeID = "TargetFolderBadgeID";
    /// <summary>Present when the provider wants small operations grouped.</summary>
    public const string UseOperationGrouping = "UseOperationGrouping";
    /// <summary>Largest file size (long?) that may join a group.</summary>
    public const string SmallFileUpperBound = "SmallFileUpperBound";
    /// <summary>Largest count of operations in one group (int).</summary>
    public const string MaximumRowCountKey = "MaximumRowCount";
}
