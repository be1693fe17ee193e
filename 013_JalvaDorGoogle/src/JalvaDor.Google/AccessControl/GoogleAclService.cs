/*
 * Reads and writes access control lists for Google Cloud Storage buckets and objects through a
 * per-project provider taken from the imported file system service, converting between the SDK
 * form and the GoogleAcl model. Reads add placeholder AllUsers and AllAuthenticatedUsers entries
 * with no permission when they are missing, so a read ACL with entries exposes both scopes.
 * Normalize drops other no-permission entries but keeps those two. Public readability is checked
 * and toggled through the AllUsers entry, and scope ids are classified by their characters and
 * then validated per category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Contracts.Projects;
using Res = JalvaDor.Google.Properties.Resources;

/// <summary>
/// Exported through MEF, and the file system service field is filled by import after construction,
/// so members must not be called before composition.
/// </summary>
[Export(typeof(IGoogleAclService))]
internal sealed class GoogleAclService : IGoogleAclService
{
    [Import]
    IGoogleFileSystemService m_FileSystemService = null!;

    public async Task<GoogleAcl> GetAclAsync(
        IProject project,
        string id,
        bool defaultBucketAcl,
        CancellationToken cancellationToken = default)
    {
        // The project-specific provider decides whether id names a directory, a bucket or an
        // object.
        var provider = m_FileSystemService.GetProvider(project);

        // The directory check runs first, so a directory id is rejected whatever defaultBucketAcl
        // is.
        if (provider.IsDirectoryID(id))
            throw new InvalidOperationException("Retrieval of directory ACL is not supported.");

        if (defaultBucketAcl && provider.IsObjectID(id))
            throw new InvalidOperationException("Tried to retrieve default ACL from an object which is not possible because default ACL is a bucket-level property.");

        // Bucket ids pick the default or the bucket ACL by the flag; any other id that passed the
        // checks is read as an object ACL with the flag false.
        var acl = provider.IsBucketID(id)
            ? defaultBucketAcl
                ? await provider.GetBucketReference(id).GetDefaultAclAsync(cancellationToken).ConfigureAwait(false)
                : await provider.GetBucketReference(id).GetAclAsync(cancellationToken).ConfigureAwait(false)
            : await provider.GetObjectReference(id).GetAclAsync(cancellationToken).ConfigureAwait(false);

        var result = GoogleAclConverter.FromSdk(acl);

        // Adorn ACL with special entries which correspond to an object under GUI for symmetry purpose.
        // From GUI perspective, an inherited ACL from a bucket should expose special All Authenticated Users and Public entries which cannot be specified in the bucket ACL itself.
        if (result.Entries != null)
        {
            // Placeholders are collected first and the real entries appended after them, so added
            // special entries come first. Example: entries [user X: Read] with neither special
            // scope give [AllUsers None, AllAuthenticatedUsers None, user X Read]; if AllUsers
            // already exists, only the AllAuthenticatedUsers placeholder is added.
            var entries = new List<GoogleAclEntry>();

            if (!result.Entries.Any(x => x.Scope.Type == GoogleAclScopeType.AllUsers))
            {
                var entry = new GoogleAclEntry() { Permission = GoogleAclPermission.None };
                entry.Scope.Type = GoogleAclScopeType.AllUsers;
                entries.Add(entry);
            }

            if (!result.Entries.Any(x => x.Scope.Type == GoogleAclScopeType.AllAuthenticatedUsers))
            {
                var entry = new GoogleAclEntry() { Permission = GoogleAclPermission.None };
                entry.Scope.Type = GoogleAclScopeType.AllAuthenticatedUsers;
                entries.Add(entry);
            }

            // When both special scopes already exist, the original array is left untouched.
            if (entries.Count > 0)
            {
                // There are some special entries. Merge the ACL and use them.

                entries.AddRange(result.Entries);
                result.Entries = entries.ToArray();
            }
        }

        return result;
    }

    public async Task SetAclAsync(
        IProject project,
        string id,
        GoogleAcl acl,
        bool defaultBucketAcl,
        CancellationToken cancellationToken = default)
    {
        // Same preconditions as GetAclAsync, checked before anything is converted or written.
        var provider = m_FileSystemService.GetProvider(project);

        if (provider.IsDirectoryID(id))
            throw new InvalidOperationException("Retrieval of directory ACL is not supported.");

        if (defaultBucketAcl && provider.IsObjectID(id))
            throw new InvalidOperationException("Tried to retrieve default ACL from an object which is not possible because default ACL is a bucket-level property.");

        try
        {
            // Conversion runs inside the try, but only StorageException is rewrapped; any other
            // exception passes through unchanged.
            var sdkAcl = GoogleAclConverter.ToSdk(acl);

            if (provider.IsBucketID(id))
            {
                var bucket = provider.GetBucketReference(id);

                if (defaultBucketAcl)
                    await bucket.SetDefaultAclAsync(sdkAcl, cancellationToken).ConfigureAwait(false);
                else
                    await bucket.SetAclAsync(sdkAcl, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                await provider.GetObjectReference(id).SetAclAsync(sdkAcl, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (StorageException e)
        {
            // Rethrows the wrapped exception carrying extended error information in place of the
            // raw storage exception.
            throw e.WrapExtendedErrorInformation();
        }
    }

    /// <summary>
    /// Only an AllUsers entry with exactly Read counts, so a null entry list or a None placeholder
    /// from GetAclAsync gives false.
    /// </summary>
    public bool IsPubliclyReadable(GoogleAcl acl)
    {
        if (acl.Entries == null)
            return false;

        return acl.Entries.Any(x => x.Scope.Type == GoogleAclScopeType.AllUsers && x.Permission == GoogleAclPermission.Read);
    }

    /// <summary>
    /// Mutates the given acl in place and returns the same instance.
    /// </summary>
    public GoogleAcl MakePubliclyReadable(GoogleAcl acl, bool value)
    {
        GoogleAclEntry? entry = null;
        if (acl.Entries != null)
            entry = acl.Entries.FirstOrDefault(x => x.Scope.Type == GoogleAclScopeType.AllUsers);

        if (entry == null)
        {
            // Without an AllUsers entry, false returns the acl unchanged and true prepends a new
            // AllUsers Read entry.
            if (!value)
                return acl;

            var list = new List<GoogleAclEntry>();

            entry = new GoogleAclEntry()
            {
                Permission = GoogleAclPermission.Read
            };
            entry.Scope.Type = GoogleAclScopeType.AllUsers;
            list.Add(entry);

            if (acl.Entries != null)
                list.AddRange(acl.Entries);

            acl.Entries = list.ToArray();
        }
        else if (value)
        {
            // A None permission is raised to Read, but any other existing permission is kept as
            // is.
            if (entry.Permission == GoogleAclPermission.None)
                entry.Permission = GoogleAclPermission.Read;
        }
        else
        {
            // Turning public reading off sets None instead of removing the entry.
            entry.Permission = GoogleAclPermission.None;
        }

        return acl;
    }

    /// <summary>
    /// Builds a new ACL from cloned entries, so the input is not modified. Entries with None are
    /// dropped except the AllUsers and AllAuthenticatedUsers ones, matching the placeholders
    /// GetAclAsync adds. A null entry list stays null.
    /// </summary>
    public GoogleAcl Normalize(GoogleAcl acl)
    {
        var result = new GoogleAcl() { OwnerId = acl.OwnerId };

        if (acl.Entries != null)
        {
            var list = new List<GoogleAclEntry>();
            foreach (var i in acl.Entries)
            {
                if (i.Permission != GoogleAclPermission.None ||
                    i.Scope.Type == GoogleAclScopeType.AllUsers ||
                    i.Scope.Type == GoogleAclScopeType.AllAuthenticatedUsers)
                {
                    list.Add(i.Clone());
                }
            }

            result.Entries = list.ToArray();
        }

        return result;
    }

    /// <summary>
    /// Returns null when the id is valid, otherwise a resource error message.
    /// </summary>
    public string? ValidateAclScopeId(
        string id,
        GoogleAclScopeIdCategory? idCategory = null)
    {
        if (id == null)
            return Res.GoogleAclScopeIdCannotBeNull;

        // Without an explicit category, the id is classified by content. An id with neither '@'
        // nor '-' is DomainOrUserByValue, which reaches the default branch and must be a user id;
        // domain rules apply only when the caller passes Domain.
        idCategory ??= DetectAclScopeIdCategory(id);

        switch (idCategory)
        {
            case GoogleAclScopeIdCategory.Domain:
                // Each dot-separated label is 1 to 63 letters, digits or hyphens and starts and
                // ends with a letter or digit, so "my-site.example" passes and "-site.example"
                // fails. The 250 ms timeout makes a slow match throw rather than hang.
                if (!Regex.IsMatch(id, @"^[A-Z0-9](?:[A-Z0-9-]{0,61}[A-Z0-9])?(?:\.[A-Z0-9](?:[A-Z0-9-]{0,61}[A-Z0-9])?)*$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    return Res.InvalidDomainScopeId;

                break;

            case GoogleAclScopeIdCategory.Email:
            case GoogleAclScopeIdCategory.ProjectTeam:
                // No validation.
                break;

            default:
                const int UserIdCharacterCount = 64;

                // User ids must be exactly 64 hexadecimal digits, in either case.
                if (!Regex.IsMatch(id, "^[0-9A-F]{" + UserIdCharacterCount + "}$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    return Res.InvalidUserScopeId;

                break;
        }

        return null;
    }

    /// <summary>
    /// Unlike ValidateAclScopeId, this method throws on null.
    /// </summary>
    public GoogleAclScopeIdCategory DetectAclScopeIdCategory(string id)
    {
        if (id == null)
            throw new ArgumentNullException(nameof(id));

        // '@' is tested before '-', so "a-b@x" is classified as Email.
        if (id.Contains("@"))
            return GoogleAclScopeIdCategory.Email;

        if (id.Contains("-"))
            return GoogleAclScopeIdCategory.ProjectTeam;

        return GoogleAclScopeIdCategory.DomainOrUserByValue;
    }
}
