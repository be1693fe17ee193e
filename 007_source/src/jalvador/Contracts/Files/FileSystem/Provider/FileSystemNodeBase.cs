namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	/// <summary>
	/// Represents a base file system node.
	/// </summary>
	public abstract class FileSystemNodeBase : IFileSystemNode
	{
		/// <summary>
		/// Gets or sets a unique identifier of file system node.
		/// </summary>
		public virtual string /*!*/ID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the node name of file system.
		/// </summary>
		public virtual string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the full path of file system node.
		/// </summary>
		public virtual string Path
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the size of file system node in bytes. 
		/// The value can be set to null if not known.
		/// </summary>
		public virtual long? Size
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the creation time of the file system node, in Coordinated Universal Time (UTC) time zone.
		/// </summary>
		public virtual System.DateTime? CreationTimeUtc
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the last write or content change time of the file system node, in Coordinated Universal Time (UTC) time zone.
		/// </summary>
		public virtual System.DateTime? LastModificationTimeUtc
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of file system node.
		/// </summary>
		public virtual FileSystemNodeType NodeType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the file system node attributes.
		/// </summary>
		public virtual FileSystemNodeAttributes Attributes
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the image associated with node (corresponding to small image list size).
		/// </summary>
		public virtual object SmallImage
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the image associated with node (corresponding to large image list size).
		/// </summary>
		public virtual object LargeImage
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the image associated with node file type (corresponding to small image list size).
		/// </summary>
		public virtual object FileTypeSmallImage
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the image associated with node file type (corresponding to large image list size).
		/// </summary>
		public virtual object FileTypeLargeImage
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the content checksum.
		/// The value can look like "SHA256:74239eab782a641fbacf140c011e3f8652bb1eec525f73959320d9adbb031313".
		/// </summary>
		public virtual string Checksum
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the MIME content type of a file.
		/// </summary>
		public virtual string ContentType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the cache control configuration of a file.
		/// </summary>
		public virtual string CacheControl
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the annotations object which allows to attach additional
		/// properties and data to file system node.
		/// </summary>
		public virtual Annotations Annotations
		{
			get;
			set;
		}
	}
}
