// Missing from the first commit: the string resources the Amazon windows read (their .resx files are lost).
// Each text inferred from its call site.
using System;

namespace JalvaDor.Contracts.Language.LookupKeys
{
    internal static class LookupKeys
    {
        /// <summary>The region list's value path (AmazonRegionInfo.Locality).</summary>
        public const string Resource_5033 = "Locality";
        /// <summary>The region list's display path (AmazonRegionInfo.Description).</summary>
        public const string Resource_5039 = "Description";
        /// <summary>The caption of the bucket creation dialog's messages.</summary>
        public const string Resource_5050 = "Create Bucket";
        /// <summary>The annotation that carries the chosen region to the bucket creation.</summary>
        public const string Resource_5054 = "Region";
    }
}

namespace JalvaDor.Contracts.Shell.KeyGesture
{
    /// <summary>Modifier names as KeyGestureInfo.Modifiers takes them (the names of WPF's ModifierKeys).</summary>
    internal static class ModifierKeysInfo
    {
        public const string None = "None";
        public const string Control = "Control";
    }
}

namespace JalvaDor.UI.Windows.Internal.Files.FileSystem
{
    internal static class LocalizedResources
    {
        internal static class Texts
        {
            public const string CommandText_Delete = "Delete";
            public const string CommandText_DeleteMultipleObjects = "Delete Objects";
            public const string Message_ConfirmObjectDeletion = "Are you sure you want to delete the selected object?";
        }
    }
}

internal static class LocalizedResources
{
    internal static class Texts
    {
        public const string Delete_cloudFolderObjects_Message = "Are you sure you want to delete the selected objects?";
    }
}

internal static class FileSystemLocalizedResources
{
    internal static class Texts
    {
        public const string CommandText_FileOperations_NewFolder = "New Folder";
        public const string CommandText_FileOperations_Copy = "Copy";
    }
}

internal static class AmazonUILocalizedResources
{
    internal static class Texts
    {
        public const string CommandText_GetPublicLink = "Get public link";
    }
}

internal static class DateTimeConstants
{
    /// <summary>How long to wait before refreshing a node, so that the monitoring agent sees the change.</summary>
    public static readonly TimeSpan MonitoringAgentTimeSpanThreshold = TimeSpan.FromMilliseconds(500);
}
