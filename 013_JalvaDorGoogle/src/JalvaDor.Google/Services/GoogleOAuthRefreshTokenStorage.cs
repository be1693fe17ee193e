/*
 * Keeps a capped, insertion-ordered map from a unique identifier to a client id and refresh token,
 * stored encrypted in one shell setting. Each public method checks its arguments and calls
 * EnsureLoaded, which reads and decrypts the setting once. It then works on the in-memory list and
 * dictionary under one shared lock. StoreToken and a successful RemoveToken then call
 * PersistChanges, which re-serializes every entry and writes it back.
 */
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Google.Contracts.Authentication;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

[Export(typeof(IGoogleOAuthRefreshTokenStorage))]
internal sealed class GoogleOAuthRefreshTokenStorage : IGoogleOAuthRefreshTokenStorage
{
    const string SettingName = "GoogleOAuthRefreshTokens";
    const int CapacityLimit = 100;

    [Import]
    private IShellSettingsService ShellSettingsService { get; set; }

    [Import]
    private IDataProtectionService DataProtectionService { get; set; }

    private bool m_Loaded;
    /// <summary>
    /// Holds the same keys as m_Entries, oldest first; index 0 is the entry evicted when the cap is
    /// reached.
    /// </summary>
    private readonly List<string> m_KeysOrder = new List<string>();
    private readonly Dictionary<string, Tuple<string, string>> m_Entries = new Dictionary<string, Tuple<string, string>>();
    private readonly object m_SyncObj = new object();

    void EnsureLoaded()
    {
        lock (m_SyncObj)
        {
            if (m_Loaded)
                return;

            // The flag is set before reading, so every later call returns at once, even if the
            // stored data held nothing.
            m_Loaded = true;

            string[] etmp;

            var data = ShellSettingsService.GetValue(SettingName);
            if (string.IsNullOrEmpty(data))
                return;

            // Decrypt data
            data = DataProtectionService.Unprotect(data);

            // The stored text has the form "id1,client1,token1;id2,client2,token2", as written by
            // PersistChanges.
            var tokens = data.Split(';');

            if (tokens == null || tokens.Length == 0)
                //Empty list of entries.
                return;

            foreach (var toks in tokens)
            {
                etmp = toks.Split(',');

                if (etmp == null || etmp.Length != 3)
                    return; //Corrupted.

                m_KeysOrder.Add(etmp[0]);
                m_Entries[etmp[0]] = new Tuple<string, string>(etmp[1], etmp[2]);
            }
        }
    }

    void PersistChanges()
    {
        lock (m_SyncObj)
        {
            var data = string.Empty;
            Tuple<string, string> tmpEntry;

            foreach (var key in m_KeysOrder)
            {
                if (!string.IsNullOrEmpty(data))
                    data += ";";

                tmpEntry = m_Entries[key];
                data += key + "," + tmpEntry.Item1 + "," + tmpEntry.Item2;
            }

            // With no entries the empty string is written unencrypted, and EnsureLoaded treats an
            // empty value as no data.
            if (!string.IsNullOrEmpty(data))
                data = DataProtectionService.Protect(data, DataProtectionScope.CurrentUser);

            ShellSettingsService.SetValue(SettingName, data);
        }
    }

    public string GetToken(string uniqueIdentifier, string clientId)
    {
        if (uniqueIdentifier == null)
            throw new ArgumentNullException(nameof(uniqueIdentifier));

        if (clientId == null)
            throw new ArgumentNullException(nameof(clientId));

        EnsureLoaded();

        lock (m_SyncObj)
        {
            Tuple<string, string> entry;

            // A stored token is returned only when both the identifier and its recorded client id
            // match; otherwise the result is null.
            if (!m_Entries.TryGetValue(uniqueIdentifier, out entry) || clientId != entry.Item1)
                return null;

            return entry.Item2;
        }
    }

    public void StoreToken(string uniqueIdentifier, string clientId, string refreshToken)
    {
        if (uniqueIdentifier == null)
            throw new ArgumentNullException(nameof(uniqueIdentifier));

        if (clientId == null)
            throw new ArgumentNullException(nameof(clientId));

        if (refreshToken == null)
            throw new ArgumentNullException(nameof(refreshToken));

        EnsureLoaded();

        lock (m_SyncObj)
        {
            if (m_Entries.ContainsKey(uniqueIdentifier))
                m_KeysOrder.Remove(uniqueIdentifier);

            // With 100 entries, storing a new identifier drops the oldest one before adding it.
            if (m_KeysOrder.Count >= CapacityLimit)
            {
                m_Entries.Remove(m_KeysOrder[0]);
                m_KeysOrder.RemoveAt(0);
            }

            m_KeysOrder.Add(uniqueIdentifier);
            m_Entries[uniqueIdentifier] = new Tuple<string, string>(clientId, refreshToken);
        }

        // Called after the lock is released; PersistChanges takes the same lock itself.
        PersistChanges();
    }

    public bool RemoveToken(string uniqueIdentifier, string clientId)
    {
        if (uniqueIdentifier == null)
            throw new ArgumentNullException(nameof(uniqueIdentifier));

        if (clientId == null)
            throw new ArgumentNullException(nameof(clientId));

        EnsureLoaded();

        lock (m_SyncObj)
        {
            Tuple<string, string> entry;
            if (!m_Entries.TryGetValue(uniqueIdentifier, out entry) || clientId != entry.Item1)
                return false;

            m_KeysOrder.Remove(uniqueIdentifier);
            m_Entries.Remove(uniqueIdentifier);
        }

        PersistChanges();

        return true;
    }
}
