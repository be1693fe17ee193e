/*
 * Opens a file from a file-system provider with its default external application. Files of a valid
 * local project are launched directly from their path. Other files are downloaded into a
 * per-download subfolder of a temporary directory, with their checksum saved beside them, and an
 * earlier download is reused when its saved checksum matches. A background thread started by the
 * constructor deletes the whole temporary directory once it is at least seven days old. A
 * reader/writer lock keeps that cleanup apart from the lookup and download in OpenFile.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Opening;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;


namespace App.Shell
{
	[
		Export(typeof(IFileOpeningService))
	]
	internal sealed class FileOpeningService : IFileOpeningService
	{
		#region Construction

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="resourceLocationService">Resource location service.</param>
		[ImportingConstructor]
		public FileOpeningService([Import] IShellResourceLocationService resourceLocationService)
		{
			m_ResourceLocationService = resourceLocationService;

			// The cleanup runs on a background thread so it does not hold up composition or keep
			// the process alive.
			new Thread(CleanTemporaryDirectory) { IsBackground = true }.Start();
		}

		#endregion


		#region Implementation

		private void CleanTemporaryDirectory()
		{
			// The write lock keeps OpenFile's read-locked lookup and download out while files are
			// being deleted.
			m_TemporaryDirectoryPathLock.EnterWriteLock();
			try
			{
				var tempDir = TemporaryDirectoryPath;
				if (!Directory.Exists(tempDir))
				{
					return;
				}

				// Age comes from the directory's creation time, in whole days. For example, 6 days
				// 23 hours gives Days = 6, so nothing is deleted.
				if ((DateTime.UtcNow - Directory.GetCreationTimeUtc(tempDir)).Days < 7)
				{
					return;
				}

				foreach (var filePath in Directory.EnumerateFiles(tempDir, "*", SearchOption.AllDirectories))
				{
					try
					{
						var attributes = File.GetAttributes(filePath);
						if ((attributes & FileAttributes.ReadOnly) != 0)
						{
							// File.Delete throws on read-only files, so the flag is cleared first.
							attributes &= ~FileAttributes.ReadOnly;
							File.SetAttributes(filePath, attributes);
						}

						File.Delete(filePath);
					}
					catch
					{
					}
				}

				// Directories are removed after their files. The Exists check skips nested folders
				// that a recursive delete of a parent already removed.
				foreach (var directory in Directory.EnumerateDirectories(tempDir, "*", SearchOption.AllDirectories))
				{
					try
					{
						if (Directory.Exists(directory))
						{
							Directory.Delete(directory, true);
						}
					}
					catch
					{
					}
				}

				// Any failure outside the per-item catches ends the cleanup silently, and the
				// finally still releases the lock.
				Directory.Delete(tempDir, true);
			}
			catch
			{
			}
			finally
			{
				m_TemporaryDirectoryPathLock.ExitWriteLock();
			}
		}

		private static void LaunchExternalApplication(string filePath)
		{
			System.Diagnostics.Process.Start(filePath);
		}

		private string TemporaryDirectoryPath
		{
			get
			{
				// The path is built once and cached; the lock covers the cleanup thread and
				// OpenFile reading it at the same time.
				lock (this)
				{
					if (m_TemporaryDirectoryPath == null)
					{
						m_TemporaryDirectoryPath = Path.Combine(m_ResourceLocationService.TemporaryDirectoryPath, "FileOpening");
					}

					return m_TemporaryDirectoryPath;
				}
			}
		}

		#endregion

		#region IFileOpeningService

		/// <summary>
		///     Opens a file from file system.
		/// </summary>
		/// <param name="fileSystemProvider">
		///     File system provider.
		/// </param>
		/// <param name="filePathOrID">
		///     File path or file/directory ID. Must resolve into a path that is
		///     accessible from this machine. For project-based file systems, this represents a path relative to project root.
		/// </param>
		public void OpenFile(
			IFileSystemProvider fileSystemProvider,
			string filePathOrID
			)
		{
			// SetWaitCursor restores the cursor by itself once the dispatcher reaches ContextIdle.
			m_ShellService.SetWaitCursor();

			// Files of a valid local project are already on disk, so they are launched in place
			// with no copy.
			if (m_LocalFileSystemService.IsProjectValid(fileSystemProvider.Project))
			{
				LaunchExternalApplication(fileSystemProvider.GetNodeByID(filePathOrID, FileSystemNodeProperties.Path).Path);
				return;
			}

			var sourceNode = fileSystemProvider.GetNodeByID(filePathOrID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Checksum);
			var sourceFileName = sourceNode.Name;
			string targetDirectory;
			// For a source named "report.docx", the pattern is "report.*", which matches both a
			// saved download and its "report.docx.checksum" file.
			var searchPattern = Path.GetFileNameWithoutExtension(sourceFileName) + ".*";

			// check existing temporary files first by checksum:
			bool lockTaken = m_TemporaryDirectoryPathLock.TryEnterReadLock(3000);
			try
			{
				var tempDir = TemporaryDirectoryPath;
				if (Directory.Exists(tempDir))
				{
					var fileCandDirID = m_LocalFileSystemService.GetProvider().GetNodeIDFromPath(tempDir, FileSystemNodeType.Container);
					foreach (var candNode in m_LocalFileSystemService.GetProvider().GetChildNodes(
						fileCandDirID,
						new FileSystemChildNodeRetrievalOptions
						{
							FilterPattern = searchPattern,
							NodeTypeFilter = FileSystemNodeType.File,
							RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
						},
						FileSystemNodeProperties.Path))
					{
						string str;
						try
						{
							using (var s = new StreamReader(new FileStream(candNode.Path, FileMode.Open, FileAccess.Read)))
							{
								// The whole text of each candidate is compared with the checksum,
								// so only a checksum file written on completion below can match.
								str = s.ReadToEnd();
							}
						}
						catch (IOException)
						{
							// Candidates that cannot be opened are skipped rather than ending the
							// search.
							continue;
						}
						if (str == sourceNode.Checksum)
						{
							// The launched file is the sibling with the source name, in the same
							// folder as the matching checksum file.
							var tempFilePathOut = Path.Combine(Path.GetDirectoryName(candNode.Path), sourceFileName);
							LaunchExternalApplication(tempFilePathOut);
							return;
						}
					}
				}

				// Each download gets a new folder named by 32 hex digits, so same-named files from
				// different sources never overwrite each other.
				targetDirectory = Path.Combine(TemporaryDirectoryPath, Guid.NewGuid().ToString("N"));
				
				m_FileOperationsUIControlService.ShowCopyOrMoveUI(
					new CopyOrMoveUIParameters
					{
						Owner = System.Windows.Application.Current.MainWindow,
						StartWithoutDialog = true,
						UITitleOverride = ResourceStrings.GetString(1711089310),
						OperationParameters = new UniformBulkCopyOrMoveParameters
						{
							OperationType = UniformBulkOperationType.Copy,
							SourceBaseContainerNodeID = fileSystemProvider.GetParentNodeID(filePathOrID),
							SourceFilesNodeIDsHint = new[] { filePathOrID },
							SourceProject = fileSystemProvider.Project,
							SourceServiceName = fileSystemProvider.ServiceName,
							TargetBaseContainerNodeID = m_LocalFileSystemService.GetProvider().GetNodeIDFromPath(targetDirectory, FileSystemNodeType.Container),
							TargetProject = m_LocalFileSystemService.GetProvider().Project,
							TargetServiceName = m_LocalFileSystemService.GetProvider().ServiceName,
						},
						CompletionDelegate = arguments =>
						{
							// After a failed copy, no checksum file is written, so that folder's
							// content is never found and reused by the lookup.
							if (!arguments.Succeeded)
							{
								return;
							}

							// the checksum beside the download, which the lookup above finds by the file's name
							File.WriteAllText(Path.Combine(targetDirectory, sourceFileName + ".checksum"), sourceNode.Checksum);
							LaunchExternalApplication(Path.Combine(targetDirectory, sourceFileName));
						}
					}
					);
			}
			finally
			{
				if (lockTaken)
				{
					m_TemporaryDirectoryPathLock.ExitReadLock();
				}
			}
		}
		#endregion


		#region Fields

		/// <summary>
		///     Temporary directory.
		/// </summary>
		private string m_TemporaryDirectoryPath;

		/// <summary>
		///     Read/write lock for <see cref="m_TemporaryDirectoryPath" />.
		/// </summary>
		private readonly ReaderWriterLockSlim m_TemporaryDirectoryPathLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		#endregion


		#region Dependencies

		/// <summary>
		///     Local file system service.
		/// </summary>
		[Import]
		private ILocalFileSystemService m_LocalFileSystemService;

		/// <summary>
		///     Resource locations provider.
		/// </summary>
		private IShellResourceLocationService m_ResourceLocationService;

		/// <summary>
		///     <see cref="IFileOperationsUIControlService"/> dependency.
		/// </summary>
		[Import]
		private IFileOperationsUIControlService m_FileOperationsUIControlService;

		/// <summary>
		///     Shell service.
		/// </summary>
		[Import]
		private IShellService m_ShellService;

		#endregion
	}
}
