using System.IO;

namespace JalvaDor.Contracts.Data.Properties
{
    /// <summary>
    /// Provides operations with property store.
    /// </summary>
    public interface IPropertyStoreService
    {
        /// <summary>
        /// Creates a new property store.
        /// </summary>
        /// <returns>A new property store.</returns>
        IPropertyStore Create();

        /// <summary>
        /// Opens the properties stream and reads the properties.
        /// </summary>
        /// <param name="stream">The properties stream to open and read the properties from. Cannot be <c>null</c>.</param>
        /// <param name="type">The property store type.</param>
        /// <returns>An instance of <see cref="IPropertyStore"/>.</returns>
        IPropertyStore Open(Stream stream, PropertyStoreType type);

        /// <summary>
        /// Opens the file with the specified name in the specified slice to read the properties from.
        /// If the file doesn't exist then creates a new one.
        /// </summary>
        /// <param name="slicedDiskName">
        /// The sliced disk name. Sliced disk is a storage which provides a hierarchical way of
        /// data access. Example of sliced disk name: "Solution/User".
        /// </param>
        /// <param name="fileName">The file name to access from the sliced disk.</param>
        /// <param name="type">The property store type.</param>
        /// <returns>An instance of <see cref="IPropertyStore" />.</returns>
        IPropertyStore OpenOrCreate(string slicedDiskName, string fileName, PropertyStoreType type);

        /// <summary>
        /// Saves the property store to a stream.
        /// </summary>
        /// <param name="propertyStore">The property store to save.</param>
        /// <param name="stream">
        /// The stream to save the store to.
        /// The <paramref name="stream"/> should be open and writeable.</param>
        /// <param name="type">The property store type.</param>
        void Save(IPropertyStore propertyStore, Stream stream, PropertyStoreType type);

        /// <summary>
        /// Saves the property store in the file with the specified name in the specified
        /// slice of the sliced disk.
        /// </summary>
        /// <param name="propertyStore">The property store to save.</param>
        /// <param name="slicedDiskName">
        /// The sliced disk name. Sliced disk is a storage which provides a hierarchical way of
        /// data access. Example of sliced disk name: "Solution/User".
        /// </param>
        /// <param name="fileName">
        /// The file name to access from the sliced disk.
        /// </param>
        /// <param name="type">The property store type.</param>
        void Save(IPropertyStore propertyStore, string slicedDiskName, string fileName, PropertyStoreType type);
    }
}
