// Missing from the first commit: the names, categories, texts and helpers that the Amazon properties provider
// (AmazonFilePropertiesServiceProvider) reads, written from its calls.
using System;
using System.ComponentModel;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.PropertyEditor;

namespace JalvaDor.Contracts.Files.Properties
{
    /// <summary>The IDs and names of the properties every file system node has.</summary>
    internal static class BasicFileSystemPropertyNames
    {
        public const string Name = "Name";
        public const string Path = "Path";
        public const string Size = "Size";
        public const string LastModificationTime = "LastModificationTime";
        public const string ContentType = "Content type";
        public const string ETag = "ETag";
    }
}

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>The IDs of the Amazon-specific properties in the properties panel.</summary>
    internal static class AmazonFileSystemConstants
    {
        internal static class FilePropertyNames
        {
            public const string PublicLink = "Public link";
            public const string StorageClass = "amazonStorageClass";
            public const string ServerSideEncryption = "amazonServerSideEncryption";
            public const string BucketAccessLevel = "amazonBucketAccessLevel";
            public const string BucketStorageClass = "amazonBucketStorageClass";
            public const string BucketServerSideEncryption = "amazonBucketServerSideEncryption";
            public const string BucketVersioning = "amazonBucketVersioning";
            public const string BucketCors = "amazonBucketCors";
        }

        internal static class BucketPropertyNames
        {
            public const string Policy = "amazonBucketPolicy";
        }
    }

    internal static class AmazonFileSystemProviderExtensions
    {
        /// <summary>Reads a node by its ID with the properties the properties panel shows.</summary>
        public static IAmazonFileSystemNode GetNodeByAnyPath(this IAmazonFileSystemProvider provider, string id)
        {
            return provider.GetNodeByID(
                id,
                FileSystemNodeProperties.Name | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type |
                FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc | FileSystemNodeProperties.ContentType,
                AmazonFileSystemNodeProperties.BucketLocation | AmazonFileSystemNodeProperties.ETag | AmazonFileSystemNodeProperties.BucketPolicy |
                AmazonFileSystemNodeProperties.StorageClass | AmazonFileSystemNodeProperties.ServerSideEncryptionMethod | AmazonFileSystemNodeProperties.BucketVersioning);
        }
    }
}

namespace JalvaDor.Contracts.PropertyEditor.UI
{
    /// <summary>The categories of the properties panel.</summary>
    internal static class PropertyCategories
    {
        public const string Internal = "Internal";
        public const string BucketSettings = "Bucket settings";
        public const string Access = "Access";
    }

    /// <summary>An editor that switches a property between the values of its enumeration.</summary>
    internal sealed class ToggleButtonPropertyEditor : IPropertyValueEditor
    {
        public ToggleButtonPropertyEditor(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public PropertyValueEditorMode Mode => PropertyValueEditorMode.DropDown;

        public IPropertyValueEditorHost Host { get; set; }

        public void ShowModalUi()
        {
            Host.ShowDropDownUi(DropDownItems);
        }

        public object[] DropDownItems =>
            Value == null ? null : Enum.GetValues(Value.GetType()).Cast<object>().Where(x => !x.Equals(Value)).ToArray();
    }
}

namespace JalvaDor.Common.Utilities
{
    internal static class QuotedText
    {
        /// <summary>Shown in place of a value that differs among the selected items.</summary>
        public const string Multiple = "<multiple>";
    }

    internal static class EnumDescriptionExtensions
    {
        /// <summary>The text of the value's [Description] attribute, or its name.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : value.ToString();
        }
    }

    internal static class FileSystemNodeExtensions
    {
        extension(IFileSystemNode node)
        {
            public bool IsFolder => node.NodeType == FileSystemNodeType.Container;

            public string TypeDescription => node.NodeType == FileSystemNodeType.Container ? "Folder" : "File";
        }
    }
}
