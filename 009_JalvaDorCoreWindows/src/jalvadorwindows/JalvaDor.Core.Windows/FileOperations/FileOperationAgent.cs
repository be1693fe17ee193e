/*
 * Moves a file or directory on a background thread and reports the outcome through events. Start
 * requires parameters and no running move, then runs StartCore on a new background thread; Cancel
 * aborts that thread. StartCore resolves both paths through the imported local file system
 * provider, then does a case-insensitive rename, a directory move, or a file move that replaces
 * any existing target. It raises ProgressChanged at 100 followed by Stopped with Success, or
 * Stopped with Cancel or Failure, and clears isRunning in finally.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Win32;

internal sealed class FileMoveOperation : IFileOperationAgent
{
	public FileOperationParameters Parameters
	{
		get {return parameters;}
		set {parameters = value;}
	}

	public void Start()
	{
		if (Parameters == null || IsRunning)
			throw new InvalidOperationException();

		// Set before the thread starts, so a second Start call made before StartCore begins still
		// throws.
		isRunning = true;
		try
		{
			lock (this)
			{
				// A background thread does not keep the process alive at exit.
				thread = new Thread(StartCore) {IsBackground = true};
				thread.Start(Parameters);
			}
		}
		catch (Exception ex)
		{
			isRunning = false;
			// If the thread cannot be created or started, listeners still get Stopped with
			// Failure, raised on the caller's thread.
			StartCore(new FileOperationStopEventArgs {Reason = FileOperationStopReason.Failure, Exception = ex});
		}
	}

	// ReSharper disable once CognitiveComplexity
	void StartCore(object state)
	{
		isRunning = true;
		var targetMayBeIncomplete = false;
		try
		{
			var parameters = (FileOperationParameters)state;
			var fsProvider = localFileSystemService.GetProvider();
			var sourceNode = fsProvider.GetNodeByID(parameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
			var targetNode = fsProvider.GetNodeByID(parameters.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
			var sourcePath = sourceNode.Path;
			// Paths equal ignoring case, such as C:\a.txt and C:\A.txt, take the MoveFile rename
			// branch; other pairs move a directory or a file.
			var targetPath = targetNode.Path;

			// ReSharper disable once PossibleNullReferenceException
			if (string.Compare(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase) == 0)
			{
				// Perform a simple rename operation.
				if (!Kernel32.MoveFile(sourcePath, targetPath))
				{
					// Read right after MoveFile fails, before another call can replace it; the
					// code becomes both the message source and the IOException's HResult.
					var error = Marshal.GetLastWin32Error();
					throw new IOException(Win32Utilities.GetErrorMessage(error), error);
				}
			}
			else if (fsProvider.GetNodeByID(parameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.Container)
				// ReSharper disable once AssignNullToNotNullAttribute
				Directory.Move(sourcePath, targetPath);
			else
			{
				// Move the file manually, overwriting an existing file if it exists.
				// ReSharper disable once PossibleNullReferenceException
				var directoryPath = Path.GetDirectoryName(targetPath);
				// ReSharper disable once AssignNullToNotNullAttribute
				if (!Directory.Exists(directoryPath))
					Directory.CreateDirectory(directoryPath);

				// ReSharper disable once AssignNullToNotNullAttribute
				if (File.Exists(targetPath))
					File.Delete(targetPath);
				// The flag covers only File.Move, so the catch blocks delete the target only when
				// a failure or abort hits during the move itself.
				targetMayBeIncomplete = true;
				File.Move(sourcePath, targetPath);
				targetMayBeIncomplete = false;
			}

			// Progress is reported once, at 100, only after the move has finished.
			StartCore(new FileOperationProgressChangeEventArgs {CompletionPercentage = 100});
			StartCore(new FileOperationStopEventArgs {Reason = FileOperationStopReason.Success});
		}
		catch (ThreadAbortException)
		{
			// Don't leave an incomplete file.
			try
			{
				// Paths are resolved again because the try block's locals are out of scope; any
				// failure here is swallowed so Stopped still fires.
				var fsProvider = localFileSystemService.GetProvider();
				var parameters = (FileOperationParameters)state;
				var targetNode = fsProvider.GetNodeByID(parameters.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
				var targetPath = targetNode.Path;
				// ReSharper disable once AssignNullToNotNullAttribute
				if (targetMayBeIncomplete && File.Exists(targetPath))
					File.Delete(targetPath);
			}
			catch
			{
			}

			StartCore(new FileOperationStopEventArgs {Reason = FileOperationStopReason.Cancel});
		}
		catch (Exception ex)
		{
			// Don't leave an incomplete file.
			try
			{
				var fsProvider = localFileSystemService.GetProvider();
				var parameters = (FileOperationParameters)state;
				var targetNode = fsProvider.GetNodeByID(parameters.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
				var targetPath = targetNode.Path;
				// ReSharper disable once AssignNullToNotNullAttribute
				if (targetMayBeIncomplete && File.Exists(targetPath))
					File.Delete(targetPath);
			}
			catch
			{
			}
			StartCore(new FileOperationStopEventArgs {Reason = FileOperationStopReason.Failure, Exception = ex});
		}
		finally
		{
			isRunning = false;
		}
	}

	void StartCore(FileOperationStopEventArgs e)
	{
	    // Runs on the worker thread, except for the failure path in Start.
	    Stopped?.Invoke(this, e);
	}

	void StartCore(FileOperationProgressChangeEventArgs e)
	{
	    ProgressChanged?.Invoke(this, e);
	}

	public void Cancel()
	{
		// Calling Cancel with no move running does nothing.
		if (!IsRunning)
			return;

		// Shares the lock with Start so thread is assigned before Abort reads it.
		lock (this)
		{
			// ReSharper disable once PossibleNullReferenceException
			thread.Abort();
		}
	}

	public bool IsRunning => isRunning;

    public event EventHandler<FileOperationStopEventArgs> Stopped;

	public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

	FileOperationParameters parameters;
	/// <summary>
	/// Filled in by MEF composition; null until the part is composed.
	/// </summary>
	[Import] ILocalFileSystemService localFileSystemService = null;
	/// <summary>
	/// Volatile because the worker thread writes it while callers read IsRunning.
	/// </summary>
	volatile bool isRunning;
	Thread thread;
}
