/*
 * Keeps application settings as a case-insensitive string dictionary and saves it to one file in
 * the settings directory through DataContractSerializer, with a reserved version entry stored
 * beside the real keys. The constructor loads the file; when the stored version is below Version,
 * each upgrade step runs in order and the file is rewritten at once. SetValue and ClearSettings
 * change the dictionary and queue an asynchronous write on the worker. ReloadData and Dispose wait
 * for queued writes before going on.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.IO;
using System.Linq;


using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Core.Windows.Resources;
using JalvaDor.Core.Windows.Shell.Settings;
using JalvaDor.Framework.Threading;

/// <summary>
/// Provides abstraction of global settings mechanism.
/// </summary>
/// <remarks>
/// Based on leveraging DataContractSerializer.
/// </remarks>
[Export (typeof (IShellSettingsService))]
sealed class ShellSettingsService : IShellSettingsService, IDisposable
{
    IShellResourceLocationService m_ShellResourceLocationService;

	[ImportingConstructor]
    public ShellSettingsService (IShellResourceLocationService shellResourceLocationService)
    {
    	m_ShellResourceLocationService = shellResourceLocationService;
    	ReadSettings ();
    }

    /// <summary>
    /// Reloads data kept in this service.
    /// </summary>
    public void ReloadData ()
    {
        // Waiting first keeps a queued write from landing after the file has been read again.
        m_Worker.WaitForCompletion ();
        m_Settings.Clear ();
        ReadSettings ();
    }

    #region Settings Data File
    
    string SettingsDataFilePath
    {
    	get { return Path.Combine (m_ShellResourceLocationService.SettingsDirectoryPath, "41C62067BA024F43840D5901C7736FCB"); }
    }    

    void WriteSettings (bool sync)
    {
		m_Worker.ClearPendingActions ();

	    // One extra slot holds the version entry, which is always written first.
	    var items = new List<ShellSettingsItemData> (m_Settings.Count + 1);
	    items.Add (new ShellSettingsItemData
	    {
	        Key = s_VersionSettingKey,
	        Value = Version.ToString ()
	    });
	    foreach (var item in m_Settings)
	    {
			items.Add (new ShellSettingsItemData
			{
			    Key = item.Key,
			    Value = item.Value
			});
	    }

		var settingsData = new ShellSettingsData
		{
		    Items = items.ToArray ()
		};

		// The snapshot in settingsData is built before queuing, so later dictionary changes do not
		// alter this write.
		if (!sync)
		{
			var settingsFilePath = SettingsDataFilePath;
			m_Worker.EnqueueAction (
				async () =>
				{
					// Serializing into memory first means the file is opened and truncated only
					// once the full content is ready.
					var ms = new MemoryStream ();
					new DataContractSerializer (typeof (ShellSettingsData)).WriteObject (ms, settingsData);
					var content = ms.ToArray ();
					ms.Dispose ();

					using (var stream = new FileStream (settingsFilePath, FileMode.Create, FileAccess.Write, FileShare.Read, 4096, true))					
						await stream.WriteAsync (content, 0, content.Length);
				});
		}
		else
		{
			var dcs = new DataContractSerializer (typeof (ShellSettingsData));			
			// Waiting here keeps a write already running on the worker from finishing after this
			// one and overwriting it.
			m_Worker.WaitForCompletion ();
			using (var stream = new FileStream (SettingsDataFilePath, FileMode.Create))
	            dcs.WriteObject (stream, settingsData);			
		}
    }

    void ReadSettings ()
    {    	
		var dcs = new DataContractSerializer (typeof (ShellSettingsData));

		ShellSettingsData? settingsData = null;
		// A missing or unreadable file leaves settingsData null, so the service starts empty.
		try
		{
			using (var stream = new FileStream (SettingsDataFilePath, FileMode.Open))
			    settingsData = (ShellSettingsData)dcs.ReadObject (stream);
		}
		catch
		{
			// Skip all read exceptions.
		}

		// Load settings into the corresponding dictionary.
		{
			m_Settings.Clear ();
			// Data without a version entry counts as version 1, so a missing file runs both
			// upgrade steps and is then written.
			var version = 1;
			if (settingsData != null && settingsData.Items != null)
			{
				foreach (var item in settingsData.Items)
				{
					if (item.Key == s_VersionSettingKey)
					{
						if (!int.TryParse (item.Value, out version))
							version = 1;
					}
					else
						m_Settings[item.Key] = item.Value;
				}
			}

			// Apply upgrade actions corresponding to a version change.		
			var isSettingsModified = false;
			var currentVersion = Version;
			// Each step upgrades by one version, so stored version 2 runs UpgradeActions(2) once
			// and reaches 3.
			while (version < currentVersion)
			{
				UpgradeActions (version);
				++version;
				isSettingsModified = true;
			}

			// Save modified settings if an upgrade is performed.			
			if (isSettingsModified)
				WriteSettings (true);
		}
    }
    
    #endregion

    /// <summary>
    /// Removes all application settings.
    /// </summary>
    public void ClearSettings ()
    {
    	// Nothing is written when there is nothing to remove.
    	if (m_Settings.Count == 0)
    		return;

    	m_Settings.Clear ();
    	WriteSettings (false);
    }

	public string? GetValue (string key)
	{
		m_Settings.TryGetValue (key, out var value);
		return value;
	}

    /// <summary>
    /// A null value removes the key. A value equal to the stored one causes no write, so the file
    /// is written only after an actual change.
    /// </summary>
    public void SetValue (string key, string? value)
	{
		if (key == s_VersionSettingKey)
			throw new ArgumentException (string.Format (ExceptionStrings.ModificationOfReservedSettingIsNotAllowed, s_VersionSettingKey));

		var update = false;
		if (value is not null)
		{
			update = true;
			if (m_Settings.TryGetValue (key, out var oldValue) && value == oldValue)
				update = false;

			if (update)
				m_Settings[key] = value;
		}
		else
			update = m_Settings.Remove (key);

		if (update)
			WriteSettings (false);
	}
	
	public IEnumerable<string> Keys => m_Settings.Keys;

    /// <summary>
    /// The version of application properties mechanism.
    /// </summary>
    public int Version => 3;

	void UpgradeActions (int oldVersion)
	{
		switch (oldVersion)
		{
			case 1:
				UpgradeActionV1 ();
				break;

			case 2:
				UpgradeActionV2 ();
				break;
		}
	}
    
	/// <summary>
	/// Keys stay but every value becomes empty. ToArray copies the entries first because the
	/// dictionary cannot change while it is being enumerated.
	/// </summary>
	void UpgradeActionV1 ()
	{
		// Remove obsolete settings from the dictionary but preserving their key presence.
		foreach (var i in m_Settings.Where (i => i.Value != null).ToArray ())
			m_Settings[i.Key] = string.Empty;
    }

    void UpgradeActionV2 ()
    {
		// Remove obsolete settings file.
		var obsoleteSettingsFilePath = Path.Combine (m_ShellResourceLocationService.SettingsDirectoryPath, "2FEE051863AA40E1AC61AF9350A84190");
		// Deletion failures are ignored so that an upgrade never stops loading.
		if (File.Exists (obsoleteSettingsFilePath))
		{
			try
			{
				File.Delete (obsoleteSettingsFilePath);
			}
			catch
			{
				// We favour stability over purityness here.
			}
		}
    }

    public void Dispose ()
    {
		m_Worker.WaitForCompletion ();
    }

    const string s_VersionSettingKey = "23E540C27CB14048BE472F93C3E97829";
    Dictionary<string, string> m_Settings = new (StringComparer.OrdinalIgnoreCase);
    ThreadPoolAsyncQueueWorker m_Worker = new ();
}
