/*
 * Records and lists recent location IDs, keyed by project ID and service name, and raises
 * LocationsChanged when they change.
 */
using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
    public interface IFileSystemRecentLocationsService
    {
        void RegisterLocation(string projectID, string serviceName, string locationID);
		IEnumerable<string> GetLocations(string projectID, string serviceName);

        event EventHandler<FileSystemRecentLocationsChangedEventArgs> LocationsChanged;
	}
}
