using JalvaDor.Google.Contracts.FileSystem.StorageClass;

namespace JalvaDor.Google.Files.FileSystem.StorageClass
{
    /// <summary>
    /// Pairs a GoogleStorageClass with a text description. Callers can set the storage class, but
    /// the description can only be set from inside this assembly, through SetDescription.
    /// </summary>
    public class GoogleStorageClassInfo : IGoogleStorageClassInfo
    {
        private GoogleStorageClass _storageClass;
        private string _description;

        public GoogleStorageClassInfo()
        {

        }

        public GoogleStorageClass StorageClass
        {
            get
            {
                return this._storageClass;
            }

            set
            {
                this._storageClass = value;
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
