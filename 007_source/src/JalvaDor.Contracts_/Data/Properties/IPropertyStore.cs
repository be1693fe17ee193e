namespace JalvaDor.Contracts.Data.Properties
{
    /// <summary>
    /// Defines a properties dictionary component that supports saving to a writable storage.
    /// </summary>
    public interface IPropertyStore : IPropertyStoreDictionary
    {
        /// <summary>
        /// Gets a value which is equals to <c>true</c> if this property store
        /// supports the <see cref="Save"/>; <c>false</c> otherwise.
        /// </summary>
        bool CanSave { get; }

        /// <summary>
        /// Saves a property store.
        /// </summary>
        void Save();
    }
}
