/*
 * Maintains a most-recent-first list of connection descriptors, capped by a setting and persisted
 * as "ConnectionID|ServiceID" lines in a file on a fixed sliced storage disk.
 * EnsureConnectionsRead loads the in-memory list once, under m_Lock. AddConnection and
 * RemoveConnection edit the list under that lock, rewrite the whole file and raise
 * ConnectionsChanged after leaving it. Setting MaxCount saves the setting and reloads the list,
 * and the read truncates it to the new cap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using JalvaDor.Contracts.Cloud.RecentConnection;
using JalvaDor.Contracts.Data.Storage.Sliced;
using JalvaDor.Contracts.Settings;

namespace Services
{
	[Export(typeof(IRecentConnectionsService))]
	internal sealed class RecentConnectionsService : IRecentConnectionsService
	{
		#region Constants

		/// <summary>
		/// Cap used when the setting is absent or below 1.
		/// </summary>
		private const int DefaultValue = 8;

		private static string SettingPath => ResourceStrings.GetResourceText(461345454);

		private static string StorageDiskPath => ResourceStrings.GetResourceText(461344123);

		private static string StorageDiskFilePath => ResourceStrings.GetResourceText(461344000);

		#endregion

		#region IRecentConnectionsService

		public event EventHandler<RecentConnectionsChangedEventArgs> ConnectionsChanged;

		public int MaxCount
		{
			get
			{
				Int32 maxCount;
				// The TryGetValue result is not checked; instead, anything below 1 becomes
				// DefaultValue.
				m_SettingsService.Value.TryGetValue(SettingPath, out maxCount);

				if (maxCount < 1)
					maxCount = DefaultValue;

				return maxCount;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException(nameof(value));

				// Compared against the effective value, so setting 8 while nothing is stored
				// changes nothing.
				var currentValue = this.MaxCount;
				if (value == currentValue)
					return;

				ISettingsEditor editor = m_SettingsService.Value.EditSettings();
				editor.SetValue(SettingPath, value);
				editor.Save();

				List<RecentConnectionDescriptor> connections;
				// Reloading trims the list when the cap is lowered: going from 8 to 3 keeps the
				// first 3 file lines. Raising the cap cannot restore entries the file no longer
				// holds. If the read fails, the current list stays.
				if (this.TryReadConnectionsList(out connections))
				{
					m_Connections = connections;
				}

				// A null ConnectionID in the event means the whole list may have changed.
				this.ConnectionsChanged?.Invoke(this, new RecentConnectionsChangedEventArgs(null));
			}
		}

		public void AddConnection(RecentConnectionDescriptor descriptor)
		{
			if (descriptor == null)
				return;
			if (string.IsNullOrEmpty(descriptor.ConnectionID))
				return;

			var recentConnectionsOSIntegration = m_RecentConnectionsOSIntegration?.Value;
			// The OS integration is optional through AllowDefault; it is notified before the list
			// is checked, even when the list ends up unchanged.
			recentConnectionsOSIntegration?.NotifyAddConnection(descriptor);

			this.EnsureConnectionsRead();

			lock (m_Lock)
			{
				// Matches on ConnectionID plus ServiceID, where a null ServiceID equals an empty
				// one.
				var idx = m_Connections.FindIndex(wcr => GetConnectionListItemKey(wcr) == GetConnectionListItemKey(descriptor));
				if (idx == 0)
				{
					var first = m_Connections[idx];
					// This compares ServiceID directly, so a stored null and a new empty string
					// match by key yet fall through, and the entry is replaced.
					if (first.ConnectionID == descriptor.ConnectionID && first.ServiceID == descriptor.ServiceID)
					{
						//special optimization: we're already@ the first place in the list, so skip
						return;
					}
				}

				if (idx >= 0)
				{
					//remove previous
					m_Connections.RemoveAt(idx);
				}

				var maxCount = this.MaxCount;
				// A loop rather than one removal, so lowering the cap trims several entries: a
				// list of 5 with cap 3 shrinks to 2, then the insert makes 3.
				while (m_Connections.Count >= maxCount)
				{
					//remove last item in the list
					m_Connections.RemoveAt(m_Connections.Count - 1);
				}

				//add
				m_Connections.Insert(0, descriptor);
				// Written while holding the lock so the file order matches the list; write
				// failures are swallowed.
				this.TryWriteConnections(m_Connections);
			}

			this.ConnectionsChanged?.Invoke(this, new RecentConnectionsChangedEventArgs(descriptor.ConnectionID));
		}

		public void RemoveConnection(string connectionID)
		{
			if (string.IsNullOrEmpty(connectionID))
				return;

			this.EnsureConnectionsRead();

			lock (m_Lock)
			{
				// Matches on ConnectionID alone, so only the first entry with that ID is removed,
				// whatever its service.
				var idx = m_Connections.FindIndex(wcr => wcr.ConnectionID == connectionID);
				if (idx < 0)
					return;

				m_Connections.RemoveAt(idx);
				this.TryWriteConnections(m_Connections);
			}

			this.ConnectionsChanged?.Invoke(this, new RecentConnectionsChangedEventArgs(connectionID));
		}

		public IEnumerable<RecentConnectionDescriptor> GetConnections()
		{
			this.EnsureConnectionsRead();

			lock (m_Lock)
			{
				// Returns a snapshot copy, so callers can enumerate it while the list keeps
				// changing.
				return m_Connections.ToArray();
			}
		}

		#endregion

		#region Utility

		private static string GetConnectionListItemKey(RecentConnectionDescriptor connectionItem)
		{
			// Also the file line format. A '|' inside either ID splits the line into more than two
			// parts, and the reader skips it.
			return connectionItem.ConnectionID + "|" + (connectionItem.ServiceID ?? string.Empty);
		}

		#endregion

		#region Services

		[Import(AllowDefault = true)]
		private Lazy<IRecentConnectionsOSIntegration> m_RecentConnectionsOSIntegration;

		[Import]
		private Lazy<ISettingsService> m_SettingsService;

		[Import]
		private Lazy<ISlicedDataStorageService> m_SlicedDataStorageService;

		#endregion

		#region State

		private List<RecentConnectionDescriptor> m_Connections;

		/// <summary>
		/// Guards m_Connections and the file writes made in AddConnection and RemoveConnection.
		/// </summary>
		private readonly object m_Lock = new object();

		#endregion

		#region Helpers

		private void EnsureConnectionsRead()
		{
			lock (m_Lock)
			{
				if (m_Connections != null)
					return;

				// Reads straight into the field; on failure the out value is null and is replaced
				// by an empty list, which then stays cached.
				if (!this.TryReadConnectionsList(out m_Connections))
				{
					m_Connections = new List<RecentConnectionDescriptor>();
				}
			}
		}

		private bool TryReadConnectionsList(out List<RecentConnectionDescriptor> connections)
		{
			connections = null;

			// Checks for the disk first so a read does not create one.
			if (!m_SlicedDataStorageService.Value.DoesDiskExist(StorageDiskPath))
				return false;

			try
			{
				// Read here so entries beyond the current cap are never loaded.
				var maxCount = this.MaxCount;

				var storageDisk = m_SlicedDataStorageService.Value.OpenOrCreateDisk(StorageDiskPath);

				if (!storageDisk.DoesFileExist(StorageDiskFilePath))
					return false;

				using (var stream = storageDisk.OpenFile(StorageDiskFilePath, FileMode.Open, FileAccess.Read))
				using (var reader = new StreamReader(stream))
				{
					var newList = new List<RecentConnectionDescriptor>();

					while (!reader.EndOfStream)
					{
						var line = reader.ReadLine();
						if (string.IsNullOrEmpty(line))
							continue;

						var parts = line.Split('|');

						// Lines that do not split into exactly two parts are skipped.
						if (parts.Length != 2)
							continue;

						var id = parts[1];
						// An empty second part becomes a null ServiceID, undoing how a null is
						// written.
						var para = new RecentConnectionDescriptor(parts[0], id == string.Empty ? null : id);

						// Reading stops once the list reaches maxCount entries.
						newList.Add(para);

						//stop when max count is reached
						if (newList.Count >= maxCount)
							break;
					}

					connections = newList;
					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		private void TryWriteConnections(IEnumerable<RecentConnectionDescriptor> connections)
		{
			try
			{
				var storageDisk = m_SlicedDataStorageService.Value.OpenOrCreateDisk(StorageDiskPath);
				// FileMode.Create replaces the file with the full current list.
				using (var stream = storageDisk.OpenFile(StorageDiskFilePath, FileMode.Create, FileAccess.Write))
				using (var writer = new StreamWriter(stream))
				{
					foreach (var connection in connections)
					{
						var line = GetConnectionListItemKey(connection);

						writer.WriteLine(line);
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
