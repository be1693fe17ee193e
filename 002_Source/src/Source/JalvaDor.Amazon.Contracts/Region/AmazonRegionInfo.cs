using global::Amazon;
using global::Amazon.S3;

namespace JalvaDor.Amazon.Contracts.Region
{
    /// <summary>
    /// Represents the amazon region info.
    /// </summary>
    public class AmazonRegionInfo
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonRegionInfo()
        {
        }


        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        public S3Region Region
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locality.
        /// </summary>
        /// <remarks>
        /// This is some kind of identifier like
        /// country code.
        /// </remarks>
        public string Locality
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the string value.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
