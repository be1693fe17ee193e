/*
 * Pairs a GoogleStorageClass value with a description that other code can read but can only set
 * from inside this assembly.
 */
namespace JalvaDor.Google.FileSystem
{
    using JalvaDor.Google.Contracts.FileSystem;

    public class GoogleStorageClassInfo : IGoogleStorageClassInfo
    {
        private GoogleStorageClass storageClass;
        private string description;

        public GoogleStorageClassInfo()
        {
        }

        public GoogleStorageClass StorageClass
        {
            get { return this.storageClass; }
            set { this.storageClass = value; }
        }

        public string Description
        {
            get { return this.description; }
        }

        /// <summary>
        /// SetDescription is the only way to set Description, which stays null until it is called.
        /// </summary>
        internal void SetDescription(string value)
        {
            this.description = value;
        }
    }
}
