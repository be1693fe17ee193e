using JalvaDor.Google.Contracts.Region;

namespace JalvaDor.Google.Region
{
    /// <summary>
    /// Pairs a GoogleBucketLocation with a text description. Callers can set the location, but the
    /// description can only be set from inside this assembly, through SetDescription.
    /// </summary>
    public class GoogleBucketLocationInfo : IGoogleBucketLocationInfo
    {
        private GoogleBucketLocation _bucketLocation;
        private string _description;

        public GoogleBucketLocationInfo()
        {

        }

        public GoogleBucketLocation Location
        {
            get
            {
                return this._bucketLocation;
            }
            set
            {
                this._bucketLocation = value;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
        }

        internal void SetDescription(string value)
        {
            this._description = value;
        }
    }
}
