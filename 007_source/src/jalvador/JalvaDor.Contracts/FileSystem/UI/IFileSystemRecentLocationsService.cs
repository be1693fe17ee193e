using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.FileSystem.UI
{
    /// <summary>
    /// The file system recent locations service interface.
    /// </summary>
    public interface IFileSystemRecentLocationsService
    {
        /// <summary>
        /// Registers a location.
        /// </summary>
        /// <param name="projectID">The project id.</param>
        /// <param name="locationID">The location id.</param>
        void RegisterLocation(string projectID, string locationID);

        /// <summary>
        /// Gets locations.
        /// </summary>
        /// <param name="projectID">The project id.</param>
        /// <returns>The recent locations in an order, from most to least recent.</returns>
        IEnumerable<string> GetLocations(string projectID);

        /// <summary>
        /// Occurs when locations change.
        /// </summary>
        event EventHandler<FileSystemRecentLocationsChangedEventArgs> LocationsChanged;
    }
}
