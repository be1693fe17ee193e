/*
 * Keeps settings in a case-insensitive key map and saves them as an indented XML file through
 * DataContractSerializer. Each entry holds serialized text, a live object, or both: text is turned
 * into an object on the first read, and an object into text on save. The root instance loads the
 * file when it is built. EditSettings returns a child editor over a copy of the map that records
 * one pending change per key. The editor's Save replays those changes into the parent under both
 * locks and then has the parent write the file.
 */
using JalvaDor.Contracts.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Core.Windows.Settings;

[Export(typeof(ISettingsService))]
sealed class SettingsService : ISettingsService, ISettingsEditor
{
	/// <summary>
	/// Null on the root instance and set on editors; only editors record pending changes.
	/// </summary>
	private readonly SettingsService m_EditorParent;
	private readonly IShellResourceLocationService m_ResourceLocationService;
	/// <summary>
	/// Volatile so IsDirty can be read without taking the lock.
	/// </summary>
	private volatile bool m_IsDirty;
	private readonly Dictionary<string, SettingEntry> m_Items;
	/// <summary>
	/// Holds the latest change per key, relative to the parent's map.
	/// </summary>
	private readonly Dictionary<string, PendingChangeKind> m_PendingChanges = new Dictionary<string, PendingChangeKind>();

	#region Design-Time Support

	[ImportingConstructor]
	public SettingsService(IShellResourceLocationService resourceLocationService)
	{
		m_ResourceLocationService = resourceLocationService;
		m_Items = new Dictionary<string, SettingEntry>(StringComparer.OrdinalIgnoreCase);
		LoadSettings();
	}

	private SettingsService(SettingsService service) // for settings editors
	{
		m_EditorParent = service;
		// Copies the dictionary, not the entries: SettingEntry objects stay shared with the
		// parent, so SetValue puts in a new entry instead of changing the shared one.
		m_Items = new Dictionary<string, SettingEntry>(service.m_Items, StringComparer.OrdinalIgnoreCase);
	}

	#endregion

	private string GetPath()
	{
		return Path.Combine(m_ResourceLocationService.SettingsDirectoryPath, StringResolver.GetString(-1741633555));
	}

	#region Serialization

	public int Version => 1;

	public void LoadSettings()
	{
		int version;
		SettingsData data;

		var serializer = new DataContractSerializer(typeof(SettingsData));
		data = null;
		// A missing or unreadable file is swallowed and leaves data null, so the map starts empty
		// at version 1.
		try
		{
			using (var fileStream = new FileStream(GetPath(), FileMode.Open))
			using (var reader = XmlReader.Create(fileStream))
				data = (SettingsData)serializer.ReadObject(reader);
		}
		catch
		{
		}

		version = 1;
		lock (m_Items)
		{
			m_Items.Clear();

			if (data != null && data.Items != null)
			{
				foreach (var item in data.Items)
				{
					// The reserved version key sets the stored format version and never becomes a
					// setting; text that does not parse counts as version 1.
					if (item.Key == StringResolver.GetString(-1741633574))
					{
						if (!int.TryParse(item.Value, out version))
							version = 1;
					}
					else
						m_Items[item.Key] = new SettingEntry { Data = item.Value };
				}
			}

			m_IsDirty = false;

			// One migration step runs for each version from the stored one up to Version; with
			// both at 1 the loop runs zero times and the service stays clean.
			for (int v = version; v < Version; v++)
			{
				MigrateSettings(v);
				m_IsDirty = true;
			}
		}
	}

	private void MigrateSettings(int version)
	{
	}

	public void SaveSettings()
	{
		// The extra slot is for the version entry, which is always written first.
		var data = new List<SettingsItemData>(m_Items.Count + 1);
		data.Add(new SettingsItemData()
		{
			Key = StringResolver.GetString(-1741633574),
			Value = Version.ToString()
		});

		lock (m_Items)
		{
			foreach (KeyValuePair<string, SettingEntry> i in m_Items)
			{
				string value = i.Value.Data;
				// Null text means the value came from SetValue; the serialized text is cached so
				// later saves reuse it.
				if (value == null)
				{
					// This item is deserialized -> serialize.
					if (!DataContractSettingsSerializer.CanSerialize(i.Value.Value.GetType()))
					{
						throw new InvalidOperationException(StringResolver.GetString(-1741633588));
					}
					i.Value.Data = DataContractSettingsSerializer.Serialize(i.Value.Value);
					value = i.Value.Data;
				}

				data.Add(new SettingsItemData()
				{
					Key = i.Key,
					Value = value
				});
			}

			var settings = new SettingsData()
			{
				Items = data.ToArray(),
			};

			var serializer = new DataContractSerializer(typeof(SettingsData));

			using (var fileStream = new FileStream(GetPath(), FileMode.Create))
			using (var writer = XmlWriter.Create(fileStream, new XmlWriterSettings()
				{
					Indent = true
				}))
			{
				serializer.WriteObject(writer, settings);
			}

			m_IsDirty = false;
		}
	}

	#endregion

	void ISettingsEditor.Save()
	{
		lock (m_Items)
		{
			// With no edits since the last save, nothing is replayed and the parent's file is not
			// touched.
			if (!m_IsDirty)
				return;

			lock (m_EditorParent.m_Items)
			{
				foreach (KeyValuePair<string, PendingChangeKind> change in m_PendingChanges)
				{
					switch (change.Value)
					{
						case PendingChangeKind.Added:
						case PendingChangeKind.Modified:
							var item = m_Items[change.Key];
							// Copies into a fresh entry so the parent does not share an object
							// with this editor.
							m_EditorParent.m_Items[change.Key] = new SettingEntry
							{
								Value = item.Value,
								Data = item.Data
							};
							break;

						case PendingChangeKind.Removed:
							m_EditorParent.m_Items.Remove(change.Key);
							break;
					}
				}

				// Writes the parent's whole map, not only the replayed keys.
				m_EditorParent.SaveSettings();
			}

			m_PendingChanges.Clear();
			m_IsDirty = false;
		}
	}

	public bool IsDirty => m_IsDirty;

	public void Clear()
	{
		lock (m_Items)
		{
			if (m_Items.Count == 0)
				return;

			// Only editors need removal records; the root instance just empties its map.
			if (m_EditorParent != null)
			{
				foreach (string key in m_Items.Keys)
					m_PendingChanges[key] = PendingChangeKind.Removed;
			}

			m_Items.Clear();
			m_IsDirty = true;
		}
	}

	public TValue GetValue<TValue>(string key)
	{
		if (!TryGetValue(key, out TValue value))
			throw new InvalidOperationException(StringResolver.GetString(-1741633630));

		return value;
	}

	public bool TryGetValue<TValue>(string key, out TValue value)
	{
		if (key == null)
			throw new ArgumentNullException(StringResolver.GetString(-1741633924));

		lock (m_Items)
		{
			if (!m_Items.TryGetValue(key, out var item))
			{
				value = default(TValue);
				return false;
			}

			// A cached object is cast directly, so a request for a different TValue than the
			// stored type throws on the cast.
			if (item.Value != null)
			{
				value = (TValue)item.Value;
				return true;
			}

			if (!DataContractSettingsSerializer.CanSerialize(typeof(TValue)))
				throw new InvalidOperationException(StringResolver.GetString(-1741633588));

			// Deserializes the stored text once and caches the object on the entry.
			item.Value = DataContractSettingsSerializer.Deserialize(item.Data, typeof(TValue));
			value = (TValue)item.Value;
		}

		return true;
	}

	public void SetValue<TValue>(string key, TValue value)
	{
		if (key == null)
			throw new ArgumentNullException(StringResolver.GetString(-1741633935));

		// The version key is reserved for the file format.
		if (key == StringResolver.GetString(-1741633574))
			throw new ArgumentException(string.Format(StringResolver.GetString(-1741633946), StringResolver.GetString(-1741633574)));

		// Setting null counts as a removal.
		if (value == null)
		{
			RemoveValue(key);
			return;
		}

		lock (m_Items)
		{
			bool changed = false;

			if (m_Items.TryGetValue(key, out var item))
			{
				if (!AreValuesEqual(item.Value, value))
				{
					m_Items[key] = new SettingEntry { Value = value }; // an editor's own entry until Save
					changed = true;

					if (m_EditorParent != null)
						m_PendingChanges[key] = PendingChangeKind.Modified;
				}
			}
			else
			{
				m_Items[key] = new SettingEntry { Value = value };
				changed = true;

				if (m_EditorParent != null)
				{
					// A removal followed by a set of the same key becomes Modified. For example,
					// Remove("a") then SetValue("a", 5) replaces the parent's "a" instead of
					// adding it.
					if (m_PendingChanges.TryGetValue(key, out var change) && change == PendingChangeKind.Removed)
						m_PendingChanges[key] = PendingChangeKind.Modified;
					else
						m_PendingChanges[key] = PendingChangeKind.Added;
				}
			}

			if (changed)
				m_IsDirty = true;
		}
	}

	public bool RemoveValue(string key)
	{
		lock (m_Items)
		{
			if (m_Items.Remove(key))
			{
				m_IsDirty = true;

				if (m_EditorParent != null)
					m_PendingChanges[key] = PendingChangeKind.Removed;

				return true;
			}

			return false;
		}
	}

	public ISettingsEditor EditSettings()
	{
		return new SettingsService(this);
	}

	private bool AreValuesEqual(object a, object b)
	{
		// Returns false when exactly one side is null. An entry that has not been deserialized yet
		// has a null Value, so it never matches a non-null new value.
		if ((a == null) ^ (b == null))
			return false;

		if (a == null)
			return true;

		if (a == b)
			return true;

		// Two different instances of a type the serializer supports always count as unequal, so
		// setting one always marks the map dirty; other types fall back to Equals.
		if (DataContractSettingsSerializer.CanSerialize(a.GetType()))
			return false;

		return a.Equals(b);
	}

	private enum PendingChangeKind
	{
		Added,
		Removed,
		Modified
	}

	/// <summary>
	/// Data is the serialized text and Value the object deserialized from it.
	/// </summary>
	private sealed class SettingEntry
	{
		public string Data { get; set; }

		public object Value { get; set; }
	}
}
