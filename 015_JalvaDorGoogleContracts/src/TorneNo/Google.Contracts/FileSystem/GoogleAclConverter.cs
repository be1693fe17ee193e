/*
 * Translates access control lists in both directions between the SDK's Acl and AclEntry types and
 * the GoogleAcl and GoogleAclEntry contract types. Each direction returns null for a null input
 * and copies the owner id. If the entry list is null, it stops there. Otherwise it rebuilds each
 * entry by mapping permission and scope type through switch statements, copies the scope id and
 * name, and stores the results as an array in input order. Any value without a mapping throws
 * InvalidOperationException, so no partly converted ACL is returned. The two directions are not
 * exact inverses, because ToSdk drops entries whose permission is None.
 */
namespace JalvaDor.Google.Contracts.FileSystem 
{
	using JalvaDor.Google.Client.Storage.AccessControl;
	using JalvaDor.Google.Contracts.AccessControl;
	using System;
	using System.Collections.Generic;
	
	/// <summary>
	/// Provides conversion between the Google SDK Access Control List (ACL) and the
	/// TorneNo <see cref="GoogleAcl"/> class.
	/// </summary>
	public static class GoogleAclConverter
	{
		/// <summary>
		/// Converts a Google SDK ACL to a TorneNo ACL.
		/// </summary>
		/// <param name="acl">The Google SDK ACL to convert.</param>
		/// <returns>The TorneNo ACL.</returns>
		public static GoogleAcl FromSdk(Acl acl)
		{
			// A null SDK ACL maps to null, so callers can pass an absent ACL straight through.
			if (acl == null)
			{
				return null;
			}
			
			GoogleAcl convertedAcl = new GoogleAcl()
			{
				OwnerId = acl.OwnerId
			};
			
			// With no entries the result carries only the owner id, and Entries is never assigned,
			// so it keeps the GoogleAcl default rather than becoming an empty array.
			if (acl.Entries == null)
			{
				return convertedAcl;
			}
			
			List<GoogleAclEntry> convertedEntries = new List<GoogleAclEntry>();
			
			// Entries are converted one at a time in their original order, and each converted
			// entry is appended in that same position.
			foreach (AclEntry oldEntry in acl.Entries)
			{
				GoogleAclEntry newEntry = new GoogleAclEntry();
				
				switch (oldEntry.Permission)
				{
					case AclPermission.Read:
						newEntry.Permission = GoogleAclPermission.Read;
						break;
						
					case AclPermission.Write:
						newEntry.Permission = GoogleAclPermission.Write;
						break;
						
					case AclPermission.FullControl:
						newEntry.Permission = GoogleAclPermission.FullControl;
						break;
						
					// A permission other than the three listed aborts the whole conversion, and
					// the entries converted so far are lost with the local list.
					default:
						throw new InvalidOperationException("The Google SDK miscellaneous ACL permission value '" + oldEntry.Permission +
							"' is not supported by TorneNo.");
				}
				
				switch (oldEntry.Scope.Type)
				{
					case AclScopeType.UserById:
						newEntry.Scope.Type = GoogleAclScopeType.UserByID;
						break;
						
					case AclScopeType.UserByEmail:
						newEntry.Scope.Type = GoogleAclScopeType.UserByEmail;
						break;
						
					case AclScopeType.GroupById:
						newEntry.Scope.Type = GoogleAclScopeType.GroupByID;
						break;
						
					case AclScopeType.GroupByEmail:
						newEntry.Scope.Type = GoogleAclScopeType.GroupByEmail;
						break;
						
					case AclScopeType.GroupByDomain:
						newEntry.Scope.Type = GoogleAclScopeType.GroupByDomain;
						break;
						
					case AclScopeType.AllUsers:
						newEntry.Scope.Type = GoogleAclScopeType.AllUsers;
						break;
						
					case AclScopeType.AllAuthenticatedUsers:
						newEntry.Scope.Type = GoogleAclScopeType.AllAuthenticatedUsers;
						break;
						
					default:
						throw new InvalidOperationException("The Google SDK storage class value '" + oldEntry.Scope.Type +
							"' is not supported by TorneNo.");
				}
				
				// Id and Name are copied unchanged for every scope type, including empty or null
				// values.
				newEntry.Scope.Id = oldEntry.Scope.Id;
				newEntry.Scope.Name = oldEntry.Scope.Name;
				
				convertedEntries.Add(newEntry);
			}
			
			convertedAcl.Entries = convertedEntries.ToArray();
			
			return convertedAcl;
		}
		
		/// <summary>
		/// Converts a TorneNo ACL to a Google SDK ACL.
		/// </summary>
		/// <param name="acl">The TorneNo ACL to convert.</param>
		/// <returns>The Google SDK ACL.</returns>
		public static Acl ToSdk(GoogleAcl acl)
		{
			if (acl == null)
			{
				return null;
			}
			
			Acl convertedAcl = new Acl()
			{
				OwnerId = acl.OwnerId
			};
			
			if (acl.Entries == null)
			{
				return convertedAcl;
			}
			
			List<AclEntry> convertedEntries = new List<AclEntry>();
			
			foreach (GoogleAclEntry oldEntry in acl.Entries)
			{
				// None has no SDK counterpart, so such entries are silently skipped rather than
				// rejected. For example, three entries with one None produce an SDK ACL with two
				// entries.
				if (oldEntry.Permission == GoogleAclPermission.None)
				{
					continue;
				}
				
				AclEntry newEntry = new AclEntry();
				
				switch (oldEntry.Permission)
				{
					case GoogleAclPermission.Read:
						newEntry.Permission = AclPermission.Read;
						break;
						
					case GoogleAclPermission.Write:
						newEntry.Permission = AclPermission.Write;
						break;
						
					case GoogleAclPermission.FullControl:
						newEntry.Permission = AclPermission.FullControl;
						break;
						
					// After None is skipped above, only a value outside Read, Write and
					// FullControl reaches this branch.
					default:
						throw new InvalidOperationException("The TorneNo miscellaneous ACL permission value '" + oldEntry.Permission +
							"' is not supported by the Google SDK.");
				}
				
				switch (oldEntry.Scope.Type)
				{
					case GoogleAclScopeType.UserByID:
						newEntry.Scope.Type = AclScopeType.UserById;
						break;
						
					case GoogleAclScopeType.UserByEmail:
						newEntry.Scope.Type = AclScopeType.UserByEmail;
						break;
						
					case GoogleAclScopeType.GroupByID:
						newEntry.Scope.Type = AclScopeType.GroupById;
						break;
						
					case GoogleAclScopeType.GroupByEmail:
						newEntry.Scope.Type = AclScopeType.GroupByEmail;
						break;
						
					case GoogleAclScopeType.GroupByDomain:
						newEntry.Scope.Type = AclScopeType.GroupByDomain;
						break;
						
					case GoogleAclScopeType.AllUsers:
						newEntry.Scope.Type = AclScopeType.AllUsers;
						break;
						
					case GoogleAclScopeType.AllAuthenticatedUsers:
						newEntry.Scope.Type = AclScopeType.AllAuthenticatedUsers;
						break;
						
					default:
						throw new InvalidOperationException("The TorneNo storage class value '" + oldEntry.Scope.Type +
							"' is not supported by the Google SDK.");
				}
				
				newEntry.Scope.Id = oldEntry.Scope.Id;
				newEntry.Scope.Name = oldEntry.Scope.Name;
				
				convertedEntries.Add(newEntry);
			}
			
			// If every entry was None, Entries becomes an empty array here rather than staying
			// unassigned as in the null-list case.
			convertedAcl.Entries = convertedEntries.ToArray();
			
			return convertedAcl;
		}
	}
}
