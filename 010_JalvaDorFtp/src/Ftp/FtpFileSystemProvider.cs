/*
 * Exposes an FTP server as a hierarchical file system for the host application: node IDs are keys
 * built and parsed by FileNodeInfo around slash-separated paths, and existence checks, deletion,
 * renaming and size queries run on clients borrowed from an imported connection pool. The remote
 * calls made here go through ExecuteWithRetry, which acquires a client with the current
 * configuration's connection data, runs the action, then releases or drops the client, retrying on
 * recognised connection failures. Configuration and a lazily built project clone are guarded by
 * locking on the instance, and replacing the configuration clears the clone. Pure string helpers
 * normalise "." and ".." segments, build and split node IDs, and reject paths under forbidden
 * mount prefixes.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts.FileSystem;
using FtpConnections;
using Gapotchenko.FX.Threading.Async;
using Rebex.Net;

#endregion

internal sealed partial class FtpFileSystemProvider : IFtpFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider
{
	/// <summary>
	/// Supplied by MEF composition through the Import attribute, so it is only usable after the
	/// part has been composed.
	/// </summary>
	[Import]
	private FtpConnectionPool _connectionPool;

	/// <summary>
	/// Replaced through SetConfiguration, and its ConnectionData is what every pooled client is
	/// acquired with.
	/// </summary>
	private FtpFileSystemProviderConfiguration _configuration;

	/// <summary>
	/// Built on demand by GetProjectClone and reset to null whenever a different configuration is
	/// set.
	/// </summary>
	private IProject _projectClone;

	[Import]
	private ILocalFileImagesService _localFileImagesService;

	/// <summary>
	/// Key for the "/" directory, returned as RootNodeID.
	/// </summary>
	private readonly string _rootNodeID = FileNodeInfo.FormatKey('/'.ToString());

	/// <summary>
	/// Matched case-insensitively as leading substrings by ValidatePath after quotes are trimmed
	/// and backslashes become slashes.
	/// </summary>
	private readonly string[] ForbiddenMountPrefixes = new string[]
	{
		FileNodeInfo.FormatKey("/"),
		"/" + PathHelper.MountDirectoryName + "/",
		"/" + Path.Combine(PathHelper.StorageDirectoryName, PathHelper.MountDirectoryName) + "/",
		FileNodeInfo.FormatKey("/" + PathHelper.AppDataCloudBrowseDirectoryName),
		"/ProgramData/",
		"/System Volume Information/",
		"/shareinfo/",
		"/AppData/"
	};

	private object _connectionLockObject;
	private object _pathLockObject;

	/// <summary>
	/// Handed out unchanged by GetSessionCache.
	/// </summary>
	private SerialDispatcher _dispatcher = new SerialDispatcher();

	#region Constructor

	public FtpFileSystemProvider()
	{
	}

	#endregion

	#region Public members

	public FtpFileSystemProviderConfiguration GetConfiguration()
	{
		lock (this)
		{
			return _configuration;
		}
	}

	/// <summary>
	/// The reference check keeps the cached project clone when the same configuration object is set
	/// again; any other value, including null, discards it.
	/// </summary>
	public void SetConfiguration(FtpFileSystemProviderConfiguration value)
	{
		lock (this)
		{
			if (ReferenceEquals(value, _configuration))
			{
				return;
			}

			_configuration = value;
			_projectClone = null;
		}
	}

	#endregion

	#region Private members

	/// <summary>
	/// Uses a client session from the session pool with reconnection on connection break.
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="disconnect">Specifies that the session is not returned to the pool after the action succeeds.</param>
	public void ExecuteWithRetry(Action<IFtp> action, bool disconnect)
	{
		// With three attempts and a 4000 ms base, slow failures wait 4000 ms and then 8000 ms
		// before giving up on the third attempt; a failure of the first attempt in under a second
		// waits 0 ms, leaving the next wait at 4000 ms.
		const int NumberOfConnectionAttempts = 3;
		int sleepMilliseconds = 4000;

		for (int connectionAttemptIndex = 1; connectionAttemptIndex <= NumberOfConnectionAttempts; connectionAttemptIndex++)
		{
			bool reconnect = false;
			int? fastSleepMilliseconds = null;

			try
			{
				bool hasCommitted = false;
				bool hasSevered = false;

				// Acquisition sits outside the inner try, so a failure here leaves reconnect false
				// and propagates without a retry.
				var client = AquireClient();
				var stopwatch = Stopwatch.StartNew();

				try
				{
					try
					{
						// The action is re-run from scratch on each attempt, so anything it
						// accumulates must tolerate being repeated.
						action(client);
					}
					catch (Exception ex)
					{
						ExceptionExtensions.RethrowNestedThreadAbort(ex);
						throw;
					}

					hasCommitted = true;
				}
				catch (ThreadAbortException)
				{
					hasSevered = true;
					throw;
				}
				catch (Exception ex)
				{
					stopwatch.Stop();

					// Concurrent or reentrant use of a client marks it severed, dropping it from
					// the pool, and is never retried.
					if (this.IsConnectionAbortRequest(client, ex))
					{
						hasSevered = true;
					}
					else
					{
						// The last attempt never sets reconnect, so its exception reaches the
						// caller.
						reconnect = connectionAttemptIndex < NumberOfConnectionAttempts && IsConnectionFailure(client, ex);

						if (reconnect && connectionAttemptIndex == 1 && stopwatch.ElapsedMilliseconds < 1000)
						{
							// Fast sleep for first connection attempt.
							fastSleepMilliseconds = 0;
						}
					}

					// The rethrow is filtered by the outer catch using the reconnect value set
					// just above; the finally block still runs first to hand the client back.
					throw;
				}
				finally
				{
					// Severed clients are disconnected through the pool; otherwise the client is
					// released with RevokeClient's default argument, except when the action
					// succeeded and disconnect was requested, in which case it is neither released
					// nor disconnected here.
					if (hasSevered)
					{
						_connectionPool.DisconnectConnection(client);
					}
					else
					{
						bool shouldDisconnect = true;
						if (hasCommitted && disconnect)
						{
							shouldDisconnect = false;
						}

						if (shouldDisconnect)
						{
							RevokeClient(client);
						}
					}
				}
			}
			catch when (reconnect)
			{
				if (fastSleepMilliseconds != null)
				{
					Thread.Sleep(fastSleepMilliseconds.Value);
				}
				else
				{
					Thread.Sleep(sleepMilliseconds);
					sleepMilliseconds *= 2;
				}

				continue;
			}

			break;
		}
	}

	/// <summary>
	/// Walks the exception and its chain of inner exceptions, so a failure wrapped by another layer
	/// still counts.
	/// </summary>
	internal bool IsConnectionFailure(IFtp client, Exception ex)
	{
		while (ex != null)
		{
			if (IsCommitFaultCore(client, ex))
			{
				return true;
			}

			ex = ex.InnerException;
		}

		return false;
	}

	/// <summary>
	/// Recognises transport breaks by exact message and source text, or by TLS receive failure, and
	/// disconnects a still-connected client in those cases; any FtpException on a client that is no
	/// longer connected also counts.
	/// </summary>
	private bool IsCommitFaultCore(IFtp client, Exception ex)
	{
		if (ex is InvalidOperationException &&
			ex.Message == "The remote party closed the transport stream before all bytes could be read." &&
			ex.Source == "mscorlib")
		{
			if (client.IsConnected)
			{
				client.Disconnect();
			}
			return true;
		}

		if (ex is InvalidOperationException &&
			ex.Message == "Operation cannot be accomplished in current state." &&
			ex.Source == "System")
		{
			if (client.IsConnected)
			{
				client.Disconnect();
			}
			return true;
		}

		var tlsEx = ex as TlsException;
		if (tlsEx != null && tlsEx.Status == NetworkSessionExceptionStatus.ReceiveFailure)
		{
			if (client.IsConnected)
			{
				client.Disconnect();
			}
			return true;
		}

		if (ex is FtpException && !client.IsConnected)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Determines if exception should cause connection abortion.
	/// </summary>
	private bool IsConnectionAbortRequest(IFtp client, Exception ex)
	{
		var fex = ex as FtpException;
		if (fex != null && fex.Message == "Reentering synchronous method not allowed.")
		{
			return true;
		}

		if (ex is InvalidOperationException && ex.Message == "Another operation is in progress.")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses a client session from the session pool with value return and reconnection on connection break.
	/// </summary>
	/// <typeparam name="TResult">Return type.</typeparam>
	/// <param name="func">Function.</param>
	/// <returns>Action result.</returns>
	public TResult ExecuteWithRetry<TResult>(Func<IFtp, TResult> func)
	{
		// The closure overwrites result on each successful run, and disconnect is false, so the
		// client goes back to the pool afterwards.
		TResult result = default;

		ExecuteWithRetry(c => result = func(c), false);

		return result;
	}

	public IFtp AquireClient()
	{
		return _connectionPool.AcquireConnection(GetConfiguration().ConnectionData);
	}

	public void RevokeClient(IFtp client, bool disconnect = false)
	{
		if (disconnect)
		{
			_connectionPool.DisconnectConnection(client);
		}
		else
		{
			_connectionPool.ReleaseConnection(client);
		}
	}

	/// <summary>
	/// Clones the configured project once and reuses the clone until SetConfiguration replaces the
	/// configuration; returns null while there is no project.
	/// </summary>
	private IProject GetProjectClone()
	{
		lock (this)
		{
			if (_projectClone == null && Project != null)
			{
				_projectClone = Project.Clone();
			}
			return _projectClone;
		}
	}
	#endregion

	#region IFileSystemProvider Members

	#region Members

	public IProject Project
	{
		get
		{
			if (_configuration != null)
			{
				return _configuration.Project;
			}

			return null;
		}
	}

	public string ServiceName
	{
		get
		{
			return null;
		}
	}

	public string RootNodeID
	{
		get
		{
			return _rootNodeID;
		}
	}

	public string GetParentNodeID(string nodeID)
	{
		// Searching back from len - 2 skips a directory's trailing slash: "/a/b/" yields "/a/" and
		// "/a/b.txt" also yields "/a/", while "/" or an empty path yields null.
		nodeID = FileNodeInfo.Parse(nodeID).GetPath();
		int len = nodeID.Length;

		if (len < 1)
		{
			return null;
		}
		else
		{
			if (len != 1)
			{
				int si = nodeID.LastIndexOf(DirectorySeparatorChar, len - 2, len - 1);

				if (si == -1)
				{
					return null;
				}
				else
				{
					nodeID = nodeID.Substring(0, si + 1);
					return FileNodeInfo.FormatKey(nodeID);
				}
			}

			return null;
		}
	}

	public IEnumerable<string> GetChildNodeIDs(string nodeID, FileSystemChildNodeRetrievalOptions options)
	{
		return QueryChildNodes(nodeID, options, FileSystemNodeProperties.Path).Select(item => item.ID);
	}

	public IEnumerable<IFileSystemNode> GetChildNodes(
		string nodeID,
		FileSystemChildNodeRetrievalOptions options,
		FileSystemNodeProperties properties)
	{
		return this.QueryChildNodes(nodeID, options, properties);
	}

	/// <summary>
	/// Falls back to the raw ID when it cannot be parsed, and marks directories with a trailing
	/// separator so a file and a directory of the same name compare differently.
	/// </summary>
	public string GetNodeIDComparisonKey(string nodeID, IDComparisonType type = IDComparisonType.Default)
	{
		var nodePath = FileNodeInfo.Parse(nodeID);

		if (nodePath == null)
		{
			return nodeID;
		}

		string result = nodePath.GetPath();

		if (nodePath.GetDirectory())
		{
			result += DirectorySeparatorChar;
		}

		return result;
	}

	/// <summary>
	/// Determines if node exists.
	/// </summary>
	private bool NodeExists(IFtp client, string nodeID)
	{
		FileNodeInfo nodePath = FileNodeInfo.Parse(nodeID);

		if (!nodePath.GetDirectory())
		{
			return client.FileExists(nodePath.GetPath());
		}
		else
		{
			return client.DirectoryExists(nodePath.GetPath());
		}
	}

	public ISet<string> GetExistingNodeIDs(IEnumerable<string> nodeIDs)
	{
		// One client checks all IDs; if a retry restarts the loop, the set absorbs IDs already
		// added.
		HashSet<string> result = new HashSet<string>(StringComparer.Ordinal);
		ExecuteWithRetry(client =>
		{
			foreach (string nodeID in nodeIDs)
			{
				if (this.NodeExists(client, nodeID))
				{
					result.Add(nodeID);
				}
			}
		}, false);
		return result;
	}

	public string GetAbsolutePathFromRelativePath(string parentPath, string name)
	{
		return Path.Combine(parentPath, name);
	}

	public string GetRelativePathFromAbsolutePath(string parentPath, string nodePath)
	{
		// parentPath must be non-empty; the added separator stops "/a" from matching "/ab/x", so
		// only "/a/x" becomes "x".
		if (parentPath[parentPath.Length - 1] != DirectorySeparatorChar)
		{
			parentPath += DirectorySeparatorChar;
		}

		if (nodePath.StartsWith(parentPath))
		{
			return nodePath.Substring(parentPath.Length);
		}

		return nodePath;
	}

	public string GetNodeIDFromPath(string nodePath, FileSystemNodeType type)
	{
		// A null or empty path maps to the root key, and containers get a trailing slash, so "/a"
		// as a Container becomes the key for "/a/".
		if (String.IsNullOrEmpty(nodePath))
		{
			return FileNodeInfo.FormatKey(DirectorySeparatorChar.ToString());
		}

		if (type == FileSystemNodeType.Container && nodePath[nodePath.Length - 1] != DirectorySeparatorChar)
		{
			nodePath += DirectorySeparatorChar;
		}

		return FileNodeInfo.FormatKey(nodePath);
	}

	public bool IsPathRooted(string nodePath)
	{
		return Path.IsPathRooted(nodePath);
	}

	public Task<Stream> OpenFileForReadingAsync(FileReadingParameters options, CancellationToken cancellationToken = default(CancellationToken))
	{
		return AsyncBridge.RunAsynchronously<Stream>(() =>
		{
			var stream = new FtpReadStream(this, options);
			return stream;
		});
	}

	public async Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string nodeID, CancellationToken cancellationToken = default(CancellationToken))
	{
		var nodePath = FileNodeInfo.Parse(nodeID);
		// Only the size needs a server round-trip; the modification time comes from the data
		// carried in the node key.
		var result = new FileReadingSupportInfo
		{
			ReadBlockSizeHint = null,
			StreamSupportsSeek = false,
			FileSize = await AsyncBridge.RunAsynchronously(() =>
			{
				return ExecuteWithRetry(c => c.GetFileSize(nodePath.GetPath()));
			}).ConfigureAwait(false),
			LastModificationTimeUtc = nodePath.GetModified()
		};
		return result;
	}

	#endregion

	#region PathComparisonType

	public char DirectorySeparatorChar
	{
		get
		{
			return '/';
		}
	}

	public StringComparison PathComparisonType
	{
		get
		{
			return StringComparison.Ordinal;
		}
	}

	string IFileSystemProvider.NormalizePath(string path)
	{
		return NormalizeFtpPath(path);
	}

	/// <summary>
	/// Removes "\.\" and "\..\" substrings from path.
	/// </summary>
	public static string NormalizeFtpPath(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return string.Empty;
		}

		// replace backslash with slash

		path = path.Replace('\\', '/');

		// replace "\.\" with "\"

		int index;
		string result;
		int startIndex = 0;
		// Each branch either shortens the path or advances startIndex, so the loop terminates; for
		// example "/a/./" ends in "/./", the slash before "a" is found, and the path becomes
		// "/a/".
		while ((index = path.IndexOf(@"/./", startIndex)) != -1)
		{
			if (path.Length == 3)
			{
				// path is just "/./"
				path = "/";
				break;
			}

			if (index == 0 && path[3] == '/')
			{
				// path starts with "/./"
				path = path.Substring(3);
			}
			else if (index == path.Length - 3)
			{
				// path ends with "/./"
				int slashIndex = path.LastIndexOf('/', path.Length - 4);

				if (slashIndex == -1)
				{
					path = "/";
					break;
				}
				else
				{
					path = path.Substring(0, index + 1);
				}
			}
			else if (path[index + 3] == '/')
			{
				// path contains "/./"
				int pi = path.LastIndexOf('/', index - 1);

				if (pi == -1)
				{
					path = path.Substring(3, path.Length - 3);
				}
				else
				{
					path = path.Substring(0, pi) + path.Substring(index + 3);
				}
			}
			else
			{
				startIndex = index + 1;
			}
		}

		// replace "\..\" with "\"

		var regexCurrent = new Regex(@"\/[^\/\.]+\/\.\.(\/|$)");
		var regexRoot = new Regex(@"^\/\.\.(\/|$)");

		// Repeats until nothing changes because one pass cannot reach nested parents:
		// "/a/b/../../c" becomes "/a/../c" and then "/c"; a leading "/.." is removed by the root
		// pattern.
		while (true)
		{
			result = path;
			result = regexCurrent.Replace(result, "/");
			result = regexRoot.Replace(result, "/");

			if (result.Equals(path, StringComparison.Ordinal))
			{
				break;
			}

			path = result;
		}

		path = path.Trim('"');

		return path;
	}

	public string ValidatePath(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}

		// Does not resolve "." or ".." first, so only the literal start of the path is compared
		// with the prefixes.
		string normalizedPath = path.Trim('"').Replace('\\', '/');

		foreach (string forbiddenPrefix in ForbiddenMountPrefixes)
		{
			if (normalizedPath.StartsWith(forbiddenPrefix, StringComparison.OrdinalIgnoreCase))
			{
				return "Invalid path";
			}
		}

		return null;
	}

	#endregion

	#region Actions

	public FileSystemNodeType GetAllowedChildNodeTypes(string nodeID)
	{
		if (IsFileNodeID(nodeID))
		{
			return FileSystemNodeType.None;
		}

		return FileSystemNodeType.File | FileSystemNodeType.Container;
	}

	bool IsFileNodeID(string nodeID)
	{
		var nodePath = FileNodeInfo.Parse(nodeID);

		if (nodePath == null)
		{
			return false;
		}

		return !nodePath.GetDirectory();
	}

	bool IsDirectoryNodeID(string nodeID)
	{
		var nodePath = FileNodeInfo.Parse(nodeID);

		if (nodePath == null)
		{
			return false;
		}

		return nodePath.GetDirectory();
	}

	public bool CanOpen(string nodeID)
	{
		return true;
	}

	/// <summary>
	/// Delete, rename, create and read permissions come entirely from flags carried in the node
	/// key, with no server call.
	/// </summary>
	public bool CanDeleteChildren(string nodeID)
	{
		if (nodeID == null)
		{
			return false;
		}

		var nodePath = FileNodeInfo.Parse(nodeID);
		return nodePath.GetMarked();
	}

	public bool CanRename(string nodeID)
	{
		if (string.IsNullOrEmpty(nodeID))
		{
			return false;
		}

		var nodePath = FileNodeInfo.Parse(nodeID);

		return nodePath.GetMarked();
	}

	public bool CanCreateChildDirectory(string nodeID)
	{
		if (string.IsNullOrEmpty(nodeID))
		{
			return false;
		}

		var nodePath = FileNodeInfo.Parse(nodeID);

		return nodePath.GetMarked();
	}

	public bool CanReadFrom(string nodeID)
	{
		if (string.IsNullOrEmpty(nodeID))
		{
			return false;
		}

		var nodePath = FileNodeInfo.Parse(nodeID);

		return nodePath.GetFlagged();
	}

	public bool CanDeleteNonEmpty(string nodeID)
	{
		return false;
	}

	#endregion

	#region Naming

	public string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = 0)
	{
		if ((flags & TermCompositionFlags.Indefinite) == TermCompositionFlags.Indefinite)
		{
			return "File";
		}
		else
		{
			return "file";
		}
	}

	public string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = 0)
	{
		if ((flags & TermCompositionFlags.Indefinite) == TermCompositionFlags.Indefinite)
		{
			return "Folder";
		}
		else
		{
			return "folder";
		}
	}

	public string GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = 0)
	{
		// Empty IDs and non-directory IDs are both described as files.
		if (string.IsNullOrEmpty(nodeID) || !FileNodeInfo.Parse(nodeID).GetDirectory())
		{
			return GetChildFileTerm(null, flags);
		}
		else
		{
			return GetChildContainerTerm(null, flags);
		}
	}

	public string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
	{
		// Trims the name in place, so the caller's parameters object sees the trimmed value.
		parameters.NodeName = parameters.NodeName.Trim();

		if (parameters.NodeName.Contains("//") || parameters.NodeName.Contains(@"\") ||
			parameters.NodeName.Contains("/") || parameters.NodeName.Contains("..") ||
			parameters.NodeName.Contains("{") || parameters.NodeName.Contains("[") ||
			parameters.NodeName.Contains("+"))
		{
			return "Special filenames and directories are not allowed";
		}
		else if (parameters.NodeName.Replace('.', ' ').Trim().Length == 0)
		{
			return "Empty filename is not allowed";
		}
		else
		{
			return null;
		}
	}
	#endregion
	#region IOperations Members

	public void Delete(string nodeId)
	{
		var nodePath = FileNodeInfo.Parse(nodeId);
		string nodePathStr = nodePath.GetPath();
		ExecuteWithRetry(client =>
		{
			if (nodePath.GetDirectory())
			{
				// A directory named ".." is first renamed to an unused name made by appending
				// underscores, because it cannot be addressed directly; nodePathStr is captured
				// outside the lambda, so a retry deletes the renamed path.
				string fileName = System.IO.Path.GetFileName(nodePathStr);

				if (fileName.Equals("..", StringComparison.Ordinal))
				{
					string newPath = fileName + "_";

					while (client.DirectoryExists(newPath) || client.FileExists(newPath))
					{
						newPath += "_";
					}

					client.Rename(nodePathStr, newPath);
					nodePathStr = newPath;
				}

				try
				{
					client.Delete(nodePathStr, Rebex.IO.TraversalMode.Recursive);
				}
				catch (FtpException ftpEx)
				{
					// Batch problems are rethrown; only single-command failures get the one extra
					// attempt below.
					if (ftpEx.ProblemType != FtpBatchTransferProblemType.None)
					{
						throw;
					}

					if (ftpEx.ProtocolCode == null)
					{
						// Cached connection used for FTP is left in a state where
						// it points to a non existing directory.
						// We can hopefully fix the connection state via navigating
						// it into the root directory of FTP and then do the same
						// deletion procedure.
						client.ChangeDirectory('/'.ToString());
						client.Delete(nodePathStr, Rebex.IO.TraversalMode.Recursive);
					}
					else if (ftpEx.ProtocolCode == FtpResponse.NotFound)
					{
						client.Delete(nodePathStr, Rebex.IO.TraversalMode.Recursive);
					}
					else
					{
						throw;
					}
				}
			}
			else
			{
				try
				{
					client.DeleteFile(nodePathStr);
				}
				catch (FtpException ex)
				{
					// A file that is already gone counts as deleted, which keeps repeated deletes
					// from failing.
					if (ex.ProblemType == FtpBatchTransferProblemType.None &&
						ex.ProtocolCode == FtpResponse.NotFound)
					{
						// Such exceptions are expected when such files are already gone.
					}
					else
					{
						throw;
					}
				}
			}
		}, false);
	}


	public void Move(string oldNodeId, string newNodeID)
	{
		// Both keys are reduced to plain paths, so the server rename handles files and directories
		// alike.
		ExecuteWithRetry(client =>
		{
			client.Rename(
				FileNodeInfo.Parse(oldNodeId).GetPath(),
				FileNodeInfo.Parse(newNodeID).GetPath()
			);
		}, false);
	}

	internal SerialDispatcher GetSessionCache()
	{
		return _dispatcher;
	}


	#endregion

	#region Recycle Bin

	public bool IsRecycleBinSupported
	{
		get
		{
			return false;
		}
	}

	#endregion

	#region General

	public string GetNewContainerName(string existingContainerNodeID, uint instanceNumber)
	{
		// Instance numbers 0 and 1 give "NewFolder", 3 gives "NewFolder (3)".
		if (instanceNumber <= 1)
		{
			return "NewFolder";
		}
		else
		{
			return string.Format("NewFolder ({0})", instanceNumber);
		}
	}

	public string GetDuplicatedNodeID(string nodeID, uint instanceNumber)
	{
		if (string.IsNullOrEmpty(nodeID))
		{
			throw new ArgumentNullException(nameof(nodeID));
		}

		string parentNodeID = GetParentNodeID(nodeID);
		// Name and Type are enough to place the suffix; the parent's Path is looked up separately
		// below.
		var node = GetNodeByID(nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Type);
		int insertPosition = node.Name.Length;

		if (node.NodeType == FileSystemNodeType.File)
		{
			// The suffix goes before the last dot of a file name, so "report.txt" with instance 2
			// becomes "report - COPY (2).txt"; a leading dot as in ".bashrc" puts it at the end,
			// and containers always get it at the end.
			insertPosition = node.Name.LastIndexOf('.');

			if (insertPosition <= 0)
			{
				insertPosition = node.Name.Length;
			}
		}

		string suffix;

		if (instanceNumber <= 1)
		{
			suffix = " - COPY";
		}
		else
		{
			suffix = string.Format(" - COPY ({0})", instanceNumber);
		}

		string newName = node.Name.Insert(insertPosition, suffix);

		string pathOfParentDirectory = GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
		string newAbsolutePath = GetAbsolutePathFromRelativePath(pathOfParentDirectory, newName);
		// Passing the original node type makes a duplicated directory's ID end with a slash.
		return GetNodeIDFromPath(newAbsolutePath, node.NodeType);
	}
	#endregion

	#endregion
}
