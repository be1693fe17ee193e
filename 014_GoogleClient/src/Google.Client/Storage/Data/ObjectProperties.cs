namespace JalvaDor.Google.Client.Storage.Data
{
    using System;

    /// <summary>
    /// Represents the system properties for an object.
    /// </summary>
    public sealed class ObjectProperties
    {
        /// <summary>
        /// Stores the cache control directives.
        /// </summary>
        private string cacheControl;

        /// <summary>
        /// Stores the content encoding.
        /// </summary>
        private string contentEncoding;

        /// <summary>
        /// Stores the content language.
        /// </summary>
        private string contentLanguage;

        /// <summary>
        /// Stores the MIME content-type.
        /// </summary>
        private string contentType;

        /// <summary>
        /// Stores the ETag value,
        /// </summary>
        private string eTag;

        /// <summary>
        /// Stores the timestamp of the last write operation to the blob.
        /// </summary>
        private DateTimeOffset? lastModified;

        /// <summary>
        /// Stores the size in bytes.
        /// </summary>
        private long size;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectProperties"/> class.
        /// </summary>
        public ObjectProperties()
        {
            this.SetSize(-1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectProperties"/> class.
        /// </summary>
        /// <param name="other">The ObjectProperties instance to populate from.</param>
        public ObjectProperties(ObjectProperties other)
        {
            this.CacheControl = other.CacheControl;
            this.ContentEncoding = other.ContentEncoding;
            this.ContentLanguage = other.ContentLanguage;
            this.SetSize(other.Size);
            this.ContentType = other.ContentType;
            this.SetETag(other.ETag);
            this.SetLastModified(other.LastModified);
        }

        /// <summary>
        /// Gets or sets the cache control directives.
        /// </summary>
        /// <value>A string containing cache control directives.</value>
        public string CacheControl
        {
            get
            {
                return this.cacheControl;
            }

            set
            {
                this.cacheControl = value;
            }
        }

        /// <summary>
        /// Gets or sets the content encoding.
        /// </summary>
        /// <value>A string containing content encoding.</value>
        public string ContentEncoding
        {
            get
            {
                return this.contentEncoding;
            }

            set
            {
                this.contentEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the content language.
        /// </summary>
        /// <value>A string containing content language.</value>
        public string ContentLanguage
        {
            get
            {
                return this.contentLanguage;
            }

            set
            {
                this.contentLanguage = value;
            }
        }

        /// <summary>
        /// Gets the size in bytes.
        /// </summary>
        /// <value>The size in bytes.</value>
        public long Size
        {
            get
            {
                return this.size;
            }
        }

        /// <summary>
        /// Binds the Size to this instance.
        /// </summary>
        /// <param name="newSize">The Size.</param>
        internal void SetSize(long newSize)
        {
            this.size = newSize;
        }

        /// <summary>
        /// Gets or sets the content type.
        /// </summary>
        /// <value>A string containing content type.</value>
        public string ContentType
        {
            get
            {
                return this.contentType;
            }

            set
            {
                this.contentType = value;
            }
        }

        /// <summary>
        /// Gets the ETag value.
        /// </summary>
        public string ETag
        {
            get
            {
                return this.eTag;
            }
        }

        /// <summary>
        /// Binds the ETag to this instance.
        /// </summary>
        /// <param name="newETag">The etag.</param>
        internal void SetETag(string newETag)
        {
            this.eTag = newETag;
        }

        /// <summary>
        /// Gets the time stamp of the last write operation to the object.
        /// </summary>
        /// <value>A <see cref="DateTimeOffset"/> object.</value>
        public DateTimeOffset? LastModified
        {
            get
            {
                return this.lastModified;
            }
        }

        /// <summary>
        /// Binds the last modified to this instance.
        /// </summary>
        /// <param name="newLastModified">The last modified.</param>
        internal void SetLastModified(DateTimeOffset? newLastModified)
        {
            this.lastModified = newLastModified;
        }
    }
}
