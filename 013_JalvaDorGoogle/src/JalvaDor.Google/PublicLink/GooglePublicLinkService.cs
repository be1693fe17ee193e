/*
 * Builds shareable links for storage objects, directories and buckets, and exposes them through
 * two exported interfaces. GetPublicLinkAsync gets the project's file system provider and resolves
 * Auto mode from the node's ACL. It then builds either a plain URI link or a link that carries a
 * shared access signature. Signed links and the ACL lookup both depend on
 * IsCompletePublicLinkSupportAvailable, which requires a valid project whose connection is not
 * OpenAuth. The generic provider overload always asks for a signed link.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Contracts.Projects;

using JalvaDor.Google.Client.Storage.AccessControl;
using JalvaDor.Google.Client.Storage.Data;

using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IGooglePublicLinkService))]
[Export(typeof(IFilePublicLinkProvider))]
sealed class GooglePublicLinkService :
	IGooglePublicLinkService,
	IFilePublicLinkProvider
{
	[Import]
	IGoogleFileSystemService m_GoogleFileSystemService;

	[Import]
	Lazy<IGoogleAclService> m_GoogleAclService;

	[Import]
	IGoogleConnectionService m_GoogleConnectionService;

	async Task<GooglePublicLinkRetrievalMode> GetAutomaticModeAsync(GooglePublicLinkRetrievalConfiguration configuration, IGoogleFileSystemProvider fileSystemProvider, CancellationToken cancellationToken)
	{
		// Without full support the ACL is never read, and a plain public link is assumed.
		if (!IsCompletePublicLinkSupportAvailable(configuration.Project))
			return GooglePublicLinkRetrievalMode.PublicBucket;

		var id = configuration.FileSystemNodeID;

		GoogleAcl acl = null;

		if (fileSystemProvider.IsObjectID(id))
		{
			var sdkAcl = await fileSystemProvider.GetObjectReference(id).GetAclAsync(cancellationToken).ConfigureAwait(false);
			acl = GoogleAclConverter.FromSdk(sdkAcl);
		}
		else
		{
			// this works for buckets and directories

			var bucketId = fileSystemProvider.GetParentBucketID(id);
			var sdkAcl = await fileSystemProvider.GetBucketReference(bucketId).GetAclAsync(cancellationToken).ConfigureAwait(false);
			acl = GoogleAclConverter.FromSdk(sdkAcl);
		}

		// A publicly readable ACL means the plain URI is enough. Otherwise the link must carry a
		// signature.
		return m_GoogleAclService.Value.IsPubliclyReadable(acl) ?
			GooglePublicLinkRetrievalMode.PublicBucket :
			GooglePublicLinkRetrievalMode.SignedUrl;
	}

	string GetPublicDirectoryLink(JalvaDor.Google.Client.Storage.Data.CloudDirectory directory)
	{
		// A directory has no URI of its own, so it is expressed as a listing query on its bucket.
		// For example, prefix "a/b/" on bucket URI U gives "U?delimiter=%2f&prefix=a%2fb%2f".
		var url = "{2}?delimiter={1}&prefix={0}";
		return string.Format(url, HttpUtility.UrlEncode(directory.Prefix), HttpUtility.UrlEncode(publicSeparator), directory.Bucket.Uri.AbsoluteUri);
	}

	/// <summary>
	/// Joins the two parts with one separator when each side has at most one at the seam. "a"+"/b"
	/// and "a/"+"b" both give "a/b", but "a/"+"//b" gives "a//b", because only one leading
	/// separator is removed. Neither argument may be null.
	/// </summary>
	string CombinePublicKeys(string prefix, string key)
	{
		if (!prefix.EndsWith(publicSeparator))
			prefix += publicSeparator;
		if (key.StartsWith(publicSeparator))
			key = key.Remove(0, 1);

		return prefix + key;
	}

	string GetPublicLink(GooglePublicLinkRetrievalConfiguration configuration, IGoogleFileSystemProvider fileSystemProvider)
	{
		var id = configuration.FileSystemNodeID;

		// Ids are tested as an object first, then as a directory. Any other id is treated as a
		// bucket.
		if (fileSystemProvider.IsObjectID(id))
		{
			var objectRef = fileSystemProvider.GetObjectReference(id);
			return objectRef.Uri.ToString();
		}
		else if (fileSystemProvider.IsDirectoryID(id))
		{
			var directoryRef = fileSystemProvider.GetDirectoryReference(id);

			return GetPublicDirectoryLink(directoryRef);
		}
		else
		{
			var bucketRef = fileSystemProvider.GetBucketReference(id);
			return bucketRef.Uri.ToString();
		}
	}

	string GetPrivateLink(GooglePublicLinkRetrievalConfiguration configuration, IGoogleFileSystemProvider fileSystemProvider)
	{
		if (!IsCompletePublicLinkSupportAvailable(configuration.Project))
			return null;

		var id = configuration.FileSystemNodeID;
		// Signatures expire ten years after the UTC time of the call.
		var sas = new SharedAccessObjectPolicy() { SharedAccessExpiryTime = DateTime.UtcNow.AddYears(10) };

		if (fileSystemProvider.IsObjectID(id))
		{
			var objectRef = fileSystemProvider.GetObjectReference(id);
			var signature = objectRef.GetSharedAccessSignature(sas);
			return objectRef.Uri.AbsoluteUri + signature;
		}
		else if (fileSystemProvider.IsDirectoryID(id))
		{
			var directoryRef = fileSystemProvider.GetDirectoryReference(id);
			var signature = directoryRef.GetSharedAccessSignature(sas);
			var path = GetPublicDirectoryLink(directoryRef);
			// The directory link already has a query string, so the signature's leading '?' is
			// dropped and the signature is appended with '&'.
			return string.Format("{0}&{1}", path, signature.TrimStart(new char[] { '?' }));
		}
		else if (fileSystemProvider.IsBucketID(id))
		{
			var bucketRef = fileSystemProvider.GetBucketReference(id);
			var signature = bucketRef.GetSharedAccessSignature(sas);
			return bucketRef.Uri.AbsoluteUri + signature;
		}

		// An id that matches no node kind yields null, the same result as missing full support.
		return null;
	}

	public async Task<string> GetPublicLinkAsync(GooglePublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken))
	{
		var provider = m_GoogleFileSystemService.GetProvider(configuration.Project);
		var mode = configuration.Mode;

		// Only Auto is resolved here. PublicBucket and SignedUrl are used as given.
		if (mode == GooglePublicLinkRetrievalMode.Auto)
			mode = await GetAutomaticModeAsync(configuration, provider, cancellationToken).ConfigureAwait(false);

		switch (mode)
		{
			case GooglePublicLinkRetrievalMode.PublicBucket:
				return GetPublicLink(configuration, provider);
			case GooglePublicLinkRetrievalMode.SignedUrl:
				return GetPrivateLink(configuration, provider);
		}

		// Reached when the mode is neither PublicBucket nor SignedUrl after resolution.
		throw new Exception();
	}

	public GooglePublicLinkRetrievalMode[] GetAvailableRetrievalModes(GooglePublicLinkRetrievalConfiguration configuration)
	{
		var provider = m_GoogleFileSystemService.GetProvider(configuration.Project);

		var modes = new System.Collections.Generic.List<GooglePublicLinkRetrievalMode>();

		// Full support offers both modes. Otherwise only objects get PublicBucket, and directories
		// and buckets get an empty array.
		if (IsCompletePublicLinkSupportAvailable(configuration.Project))
		{
			modes.Add(GooglePublicLinkRetrievalMode.PublicBucket);
			modes.Add(GooglePublicLinkRetrievalMode.SignedUrl);
		}
		else if (provider.IsObjectID(configuration.FileSystemNodeID))
			modes.Add(GooglePublicLinkRetrievalMode.PublicBucket);

		return modes.ToArray();
	}

	bool IsCompletePublicLinkSupportAvailable(IProject project)
	{
		return 
			m_GoogleConnectionService.IsProjectValid(project) &&
			!m_GoogleConnectionService.GetConnectionData(project).IsOpenAuth;
	}

	public bool CanGetPublicLink(IProject project, string id)
	{
		return IsCompletePublicLinkSupportAvailable(project);
	}

	public Task<string> GetPublicLinkAsync(IProject project, string id, string options, CancellationToken cancellationToken = default(CancellationToken))
	{
		// The id argument is used only for this check. The node itself is taken from options.
		if (!((IFilePublicLinkProvider)this).CanGetPublicLink(project, id))
			throw new Exception();

		var configuration = new GooglePublicLinkRetrievalConfiguration()
		{
			Project = project,
			FileSystemNodeID = options,
			Mode = GooglePublicLinkRetrievalMode.SignedUrl
		};

		return GetPublicLinkAsync(configuration, cancellationToken);
	}

	/// <summary>
	/// Used both as the listing delimiter in directory links and as the seam when joining keys.
	/// </summary>
	const string publicSeparator = "/";
}
