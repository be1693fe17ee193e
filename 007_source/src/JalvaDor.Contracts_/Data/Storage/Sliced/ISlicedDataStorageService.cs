using System.Collections.Generic;

namespace JalvaDor.Contracts.Data.Storage.Sliced
{
    /// <summary>
    /// Provides sliced data storage operations.
    /// </summary>
    /// <remarks>
    /// Sliced data storage is a bulk of data storages that represents hierarchical way for data access.
    /// In other words it allows slicing all the bulk of data into meaningful data components, to
    /// access them in a proper context.
    /// </remarks>
    public interface ISlicedDataStorageService
    {
        /// <summary>
        /// Gets the disk names existing on this storage.
        /// </summary>
        IEnumerable<string> Disks { get; }
        bool DoesDiskExist(string diskID);

        /// <summary>
        /// Opens the disk on this storage with the specified disk ID. If the disk doesn't exist creates a new one.
        /// </summary>
        /// <param name="diskID">The ID of a disk to open or create.</param>
        /// <returns>The sliced disk component.</returns>
        ISlicedDataDisk OpenOrCreateDisk(string diskID);

        /// <summary>
        /// Deletes the disk with the specified disk ID.
        /// </summary>
        /// <param name="diskID">The ID of the disk to delete.</param>
        void DeleteDisk(string diskID);
    }
}
