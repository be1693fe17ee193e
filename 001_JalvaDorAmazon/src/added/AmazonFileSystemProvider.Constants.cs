// Missing from the first commit: the provider's root and the prefixes its ID parsers read. The obfuscator had
// collapsed several of them into one name (InFileSystemContext); each call site now names its own. The values are
// the ones of the ID formats in AnnotationKeyLookup.

partial class AmazonFileSystemProvider
{
	private const string RootNodeID = "s3:";

	private const string RootNodeName = "Amazon S3";

	/// <summary>The prefix of object IDs; an object's ID without version flags is its versionless ID.</summary>
	private const string VersionlessRootNodeID = "s3-object:";

	private const string DirectoryNodeIDPrefix = "s3-folder:";

	private const string PathSeparator = "/";

	/// <summary>Annotation flag of a delete operation: remove all versions of the object.</summary>
	internal const string KeyAttributes_FlexibleDeletion = "Amazon.FlexibleDeletion";

	/// <summary>Annotation flag of a delete operation: remove only the version the node ID names.</summary>
	internal const string KeyAttributes_OperationDeleteVersion = "Amazon.DeleteVersion";
}
