/*
 * Keeps a most-recent-first list of up to five locations for each project and provider pair. Each
 * list is cached in memory and persisted one location per line in a file on the project's sliced
 * storage disk. GetLocationsList loads a list on first use, from the provider's own file or, for
 * one provider ID, from the project's shared file, and caches it under a combined key.
 * RegisterLocation then edits that cached list in place, writes it back and raises
 * LocationsChanged. GetLocations hands out the same cached instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using JalvaDor.Contracts.Data.Storage.Sliced;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Workspace;

namespace Services
{
	[Export(typeof(IFileSystemRecentLocationsService))]
	internal sealed class FileSystemRecentLocationsService : IFileSystemRecentLocationsService
	{
		#region Constructor

		public FileSystemRecentLocationsService()
		{
		}

		#endregion

		#region Constants

		/// <summary>
		/// Cap on stored entries, enforced both when reading the file and when registering.
		/// </summary>
		private const int MaxLocationCount = 5;

		private static string LocationsFileName => ResourceStrings.GetResourceText(461351036);

		private static string ProviderSeparator => ResourceStrings.GetResourceText(461347315);

		private static string CacheKeySeparator => ResourceStrings.GetResourceText(461351028);

		#endregion

		#region Services

		[Import]
		private Lazy<ISlicedDataStorageService> m_SlicedDataStorageService;

		[Import]
		private Lazy<IFileSystemProviderService> m_FileSystemProviderService;

		[Import]
		private IWorkspaceManagementService m_WorkspaceManagementService;

		#endregion

		#region State

		/// <summary>
		/// Cache keyed by projectID, a separator and providerID, with an empty string when
		/// providerID is null. Entries are added once and kept for the service's lifetime.
		/// </summary>
		private readonly Dictionary<string, List<string>> m_Locations = new Dictionary<string, List<string>>();

		#endregion

		#region IFileSystemRecentLocationsService

		public event EventHandler<FileSystemRecentLocationsChangedEventArgs> LocationsChanged;

		public void RegisterLocation(string projectID, string providerID, string location)
		{
			// A null or empty providerID is accepted and maps to the file name without a provider
			// suffix.
			if (string.IsNullOrEmpty(projectID) || string.IsNullOrEmpty(location))
				return;

			// Locations whose project or provider cannot be resolved, or that equal the provider's
			// root, are dropped silently.
			if (!this.IsRegistrableLocation(projectID, providerID, location))
				return;

			List<string> locations;
			this.GetLocationsList(projectID, providerID, out locations);

			// Example: with [A,B,C], registering B finds idx 1, removes it to give [A,C], then
			// inserts at the front to give [B,A,C].
			var idx = locations.IndexOf(location);
			if (idx == 0)
			{
				//already at the first place in the list
				return;
			}

			if (idx > 0)
			{
				//remove previous
				locations.RemoveAt(idx);
			}

			// An equality test is enough because lists are loaded with at most five entries and
			// this path never grows them past five. With five entries, a new F drops index 4 and F
			// goes in at index 0.
			if (locations.Count == MaxLocationCount)
			{
				//remove last item in the list
				locations.RemoveAt(MaxLocationCount - 1);
			}

			locations.Insert(0, location);
			// The in-memory list is updated first; write failures are swallowed, so the cache can
			// differ from the file.
			this.TryWriteLocations(projectID, providerID, locations);

			// The event carries only the project ID, not the provider.
			this.LocationsChanged?.Invoke(this, new FileSystemRecentLocationsChangedEventArgs(projectID));
		}

		public IEnumerable<string> GetLocations(string projectID, string providerID)
		{
			List<string> locations;
			this.GetLocationsList(projectID, providerID, out locations);
			// The cached list itself is returned, so later registrations show through it.
			return locations;
		}

		#endregion

		#region Helpers

		private bool IsRegistrableLocation(string projectID, string providerID, string location)
		{
			try
			{
				// Guid.Parse throws on a non-GUID projectID; the catch below turns that into
				// false.
				var project = m_WorkspaceManagementService.Solution.TryGetItem(Guid.Parse(projectID)) as IProject;
				if (project == null)
					return false;

				var provider = m_FileSystemProviderService.Value.GetProvider(project, providerID);
				if (provider == null)
					return false;

				//the root location is not remembered
				var rootKey = provider.GetNodeIDComparisonKey(provider.RootNodeID, IDComparisonType.Default);
				var locationKey = provider.GetNodeIDComparisonKey(location, IDComparisonType.Default);
				return string.CompareOrdinal(rootKey, locationKey) != 0;
			}
			catch
			{
				// Any failure while resolving means the location is not registered.
				return false;
			}
		}

		private void GetLocationsList(string projectID, string providerID, out List<string> locations)
		{
			lock (m_Locations)
			{
				// Null and empty providerID produce the same key.
				var key = projectID + CacheKeySeparator + (providerID ?? string.Empty);
				if (m_Locations.TryGetValue(key, out locations))
					return;

				// Source order: the provider-specific file, then the shared file, then an empty
				// list. An empty result is cached too, so the file is not read again.
				if (!this.TryReadLocations(projectID, providerID, out locations) &&
					!this.TryReadSharedLocations(projectID, providerID, out locations))
				{
					locations = new List<string>();
				}

				m_Locations.Add(key, locations);
			}
		}

		private bool TryReadSharedLocations(string projectID, string providerID, out List<string> locations)
		{
			locations = null;

			// Only this one provider ID may fall back to the shared file.
			if (providerID != ResourceStrings.GetResourceText(461350984))
				return false;

			// No try/catch here, so a Guid.Parse exception reaches the caller of GetLocationsList.
			var project = m_WorkspaceManagementService.Solution.TryGetItem(Guid.Parse(projectID)) as IProject;
			if (project == null)
				return false;

			var propertyValue = project.GetProperty(ResourceStrings.GetResourceText(461345638));

			var isSupported =
				propertyValue == ResourceStrings.GetResourceText(461345294) ||
				propertyValue == ResourceStrings.GetResourceText(461345499) ||
				propertyValue == ResourceStrings.GetResourceText(461345504);

			// A null provider ID reads the unsuffixed file, the one shared by all providers.
			return isSupported && this.TryReadLocations(projectID, null, out locations);
		}

		/// <summary>
		/// Without a provider the result is the base file name; with provider "x" it is the base
		/// name, the separator and "x".
		/// </summary>
		private static string GetLocationsFilePath(string providerID)
		{
			var filePath = LocationsFileName;
			if (!string.IsNullOrEmpty(providerID))
				filePath = filePath + ProviderSeparator + providerID;
			return filePath;
		}

		private bool TryReadLocations(string projectID, string providerID, out List<string> locations)
		{
			locations = null;

			// Checks for the disk first so a read does not create a disk through OpenOrCreateDisk.
			if (!m_SlicedDataStorageService.Value.DoesDiskExist(projectID))
				return false;

			var filePath = GetLocationsFilePath(providerID);

			try
			{
				var storageDisk = m_SlicedDataStorageService.Value.OpenOrCreateDisk(projectID);

				if (!storageDisk.DoesFileExist(filePath))
					return false;

				using (var stream = storageDisk.OpenFile(filePath, FileMode.Open, FileAccess.Read))
				using (var reader = new StreamReader(stream))
				{
					var newList = new List<string>();

					while (!reader.EndOfStream)
					{
						var line = reader.ReadLine();
						// Blank lines are skipped and do not count toward the cap.
						if (string.IsNullOrEmpty(line))
							continue;

						newList.Add(line);

						//stop when max count is reached
						if (newList.Count == MaxLocationCount)
							break;
					}

					// An existing but empty file still returns true with an empty list, which
					// stops the fallback to the shared file.
					locations = newList;
					return true;
				}
			}
			catch
			{
				// Read errors yield false, so the caller moves on to the next source.
				return false;
			}
		}

		private void TryWriteLocations(string projectID, string providerID, List<string> locations)
		{
			var filePath = GetLocationsFilePath(providerID);

			try
			{
				var storageDisk = m_SlicedDataStorageService.Value.OpenOrCreateDisk(projectID);
				// FileMode.Create replaces any existing file with the full current list.
				using (var stream = storageDisk.OpenFile(filePath, FileMode.Create, FileAccess.Write))
				using (var writer = new StreamWriter(stream))
				{
					foreach (var location in locations)
					{
						writer.WriteLine(location);
					}
				}
			}
			catch
			{
				//silently ignore
			}
		}

		#endregion
	}
}
