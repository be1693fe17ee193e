/*
 * Keeps named passwords backed by a property store whose keys and values are both protected by the
 * data protection service. Each public method first calls EnsurePasswordsLoaded and then works on
 * the passwords dictionary while holding its lock. Values are unprotected lazily and cached as
 * SecureString, and SetPassword passes the whole dictionary to SavePasswords before it releases
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Security;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Protection;


namespace Services
{
	[Export(typeof(IPasswordManagerService))]
	internal sealed partial class PasswordManagerService : IPasswordManagerService
	{
		public PasswordManagerService()
		{
		}

		#region Composition

		[Import]
		private Lazy<IPropertyStoreService> propertyStore;


		[Import]
		private Lazy<IDataProtectionService> protectionService;

		#endregion

		/// <summary>
		/// Maps unprotected names to entries. It also serves as the lock object for both public
		/// methods.
		/// </summary>
		private Dictionary<string, PasswordEntry> passwords;

		private readonly object syncRoot = new object();

		#region IPasswordManagerService

		public SecureString GetPassword(string key)
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException(ResourceStrings.GetResourceText(461350680));

			EnsurePasswordsLoaded();

			SecureString r = null;
			lock (passwords)
			{
				if (passwords.TryGetValue(key, out PasswordEntry protectedPassword))
				{
					var password = protectedPassword.Password;
					// A null Password means the entry holds only its stored protected form. The
					// unprotected result is cached, so later reads skip the protection call.
					if (password == null)
					{
						// load and unprotect the password
						// WARNING: This operation may potentially freeze the application's main GUI thread

						password = protectionService.Value.SecureUnprotect(protectedPassword.ProtectedPassword);
						protectedPassword.Password = password;
					}
					r = password;
				}
			}

			return r;
		}

		public bool SetPassword(string key, SecureString value)
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException(ResourceStrings.GetResourceText(461350680));

			EnsurePasswordsLoaded();
			lock (passwords)
			{
				if (value != null)
				{
					if (passwords.TryGetValue(key, out PasswordEntry protectedPassword))
					{
						protectedPassword.Password = value;
						// Drops the protected form, because it no longer matches the new value.
						protectedPassword.ProtectedPassword = null;
					}
					else
					{
						protectedPassword = new PasswordEntry { Password = value };
						passwords[key] = protectedPassword;
					}
				}
				else
				{
					// A null value removes the key. An unknown key returns false and skips the
					// save.
					if (!passwords.Remove(key))
						return false;
				}

				SavePasswords(passwords);
			}
			return true;
		}

		#endregion

		private sealed class PasswordEntry
		{
			// Protected key as stored
			public string StoredName;

			// Unprotected password
			public SecureString Password;

			// Protected password as stored
			public string ProtectedPassword;
		}

		private Dictionary<string, PasswordEntry> LoadPasswords()
		{
			var result = new Dictionary<string, PasswordEntry>();

			// open a property store
			var store = propertyStore.Value.OpenOrCreate(
				SR.PropertyStore_Cloud_PasswordManager_Protected,
				SR.PropertyStore_Cloud_PasswordManager_Protected_Description,
				PropertyStoreType.SharedRuntime);

			// read from property store
			foreach (var i in store)
			{
				var protectedPassword = new PasswordEntry();
				protectedPassword.StoredName = i.Key;
				// Only the protected form is kept here, and Password stays null until GetPassword
				// unprotects it.
				protectedPassword.ProtectedPassword = (string)i.Value;

				// WARNING: This operation may potentially freeze the application's main GUI thread
				string key = protectionService.Value.Unprotect(i.Key);

				// Store keys are protected too, so the dictionary is keyed by the unprotected name
				// while StoredName keeps the raw store key.
				result[key] = protectedPassword;
			}

			return result;
		}
	}
}
