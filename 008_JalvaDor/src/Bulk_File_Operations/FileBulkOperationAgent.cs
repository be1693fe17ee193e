using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Shell.BackgroundOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using Services;

/// <seealso cref="JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationAgent" />
/// <seealso cref="JalvaDor.Contracts.Shell.BackgroundOperations.IBackgroundOperation" />
internal sealed class FileBulkOperationAgent : IFileBulkOperationAgent, IBackgroundOperation
{
	[Import]
	private ISpeedMeasurementService speedMeasurementService;
	[Import]
	private IBackgroundOperationService backgroundOperationService;
	[Import]
	private IFileOperationsService fileOperationsService;
	[Import]
	private IFileSystemProviderService fileSystemProviderService;
	[Import]
	private ApplicationBootstrapper applicationBootstrapper;
	[Import]
	private IComponentCompositionService componentCompositionService;
	private FileBulkOperationParameters parameters;
	private IFileBulkOperationContext context;
	private object completionLock = new Object();
	private volatile bool isRunning;
	private bool operationCompleted;
	private object sizesLock = new Object();
	private long totalBytes;
	private long totalQuantity;
	private int totalFilesCount;
	private long processedBytes;
	private long processedQuantity;
	private int processedFilesCount;
	private bool retryRequested;
	private bool skipAllErrors;
	private FileOperationParameters currentOperation;
	SpeedProbe speedProbe;
	private Thread workerThread;
	private Dictionary<String, Int64> fileSizes = new Dictionary<String, Int64>();
	private HashSet<String> nodesWithUnknownSize = new HashSet<String>();
	private HashSet<String> emptyFiles = new HashSet<String>();
	private HashSet<String> overwrittenTargets = new HashSet<String>();
	private HashSet<String> skippedSources = new HashSet<String>();
	private List<FileOperationParameters> processedOperations = new List<FileOperationParameters>();
	private Dictionary<FileOperationParameters, IFileOperationAgent> runningAgents = new Dictionary<FileOperationParameters, IFileOperationAgent>();
	/// <summary>
	/// Gets the parameters.
	/// </summary>
	/// <value>
	/// The parameters.
	/// </value>
	public FileBulkOperationParameters Parameters
	{
		get { return parameters; }
	}

	public void SetParameters(FileBulkOperationParameters value)
	{
		parameters = value;
	}

	/// <summary>
	/// Gets the context.
	/// </summary>
	/// <value>
	/// The context.
	/// </value>
	public IFileBulkOperationContext Context
	{
		get { return context; }
	}

	public void SetContext(IFileBulkOperationContext value)
	{
		context = value;
	}

	/// <summary>
	/// Starts this instance.
	/// </summary>
	public void Start()
	{
		if (IsRunning)
			throw new InvalidOperationException();

		if (Parameters.OperationItems.Length == 0)
		{
			OnStopped(
				new FileBulkOperationStopEventArgs
				{
					Reason = FileBulkOperationStopReason.Successful
				});
			return;
		}

		Thread thread = new Thread(Run) { IsBackground = true };
		thread.Start(Parameters);

		lock (this)
			workerThread = thread;

		isRunning = true;
	}

	private void CalculateTotals(
		IFileSystemProvider fileSystemProvider,
		FileBulkOperationParameters bulkParameters,
		out Int64 totalSize,
		out Int64 totalCount)
	{
		CalculateTotals(fileSystemProvider, bulkParameters.OperationItems, true, out totalSize, out totalCount);
	}

	private void CalculateTotals(
		IFileSystemProvider fileSystemProvider,
		FileOperationParameters[] operations,
		bool requestSubNodeCount,
		out Int64 totalSize,
		out Int64 totalCount)
	{
		totalSize = 0;
		totalCount = 0;

		if (operations == null)
			return;

		for (int index = 0; index < operations.Length; index++)
		{
			FileOperationParameters fileOperationParameters = operations[index];

			if (fileOperationParameters.OperationType == FileOperationType.CreateDirectory ||
				fileOperationParameters.OperationType == FileOperationType.CreateFile)
			{
				totalCount += 1;
				continue;
			}

			if (fileOperationParameters.Mode == FileOperationMode.Recursive)
			{
				CalculateTotals(
					fileSystemProvider,
					fileOperationParameters.Operations,
					false,
					out Int64 subSize,
					out Int64 subCount);

				totalSize += subSize;
				totalCount += subCount;
			}
			else
			{
				Int64? fileSize =
					fileOperationParameters.Annotations.TryGetValue(ResourceStrings.GetResourceText(461352982), out object sizeAnnotation) ?
					(Int64)sizeAnnotation :
					(Int64?)null;

				bool? isDirectory = null;

				if (fileSize == null)
				{
					IFileSystemNode fileSystemNode = null;

					try
					{
						FileSystemNodeProperties requestedFilePropertySet = FileSystemNodeProperties.Basic;

						if (requestSubNodeCount)
							requestedFilePropertySet |= FileSystemNodeProperties.SubNodeCount;

						fileSystemNode = fileSystemProvider.GetNodeByID(fileOperationParameters.SourceLocation.FileSystemNodeID, requestedFilePropertySet);
					}
					catch (ThreadAbortException) { throw; }
					catch (Exception ex)
					{
						if (!skipAllErrors)
						{
							var ebea = new FileBulkOperationErrorEventArgs
							{
								Operation = fileOperationParameters,
								Exception = ex
							};

							OnErrorOccured(ebea);

							switch (ebea.Resolution)
							{
								case FileBulkOperationErrorResolution.Cancel:
								case FileBulkOperationErrorResolution.CancelAll:
									Thread.CurrentThread.Abort();
									break;

								case FileBulkOperationErrorResolution.Retry:
									index--;
									break;

								case FileBulkOperationErrorResolution.Skip:
									skippedSources.Add(fileOperationParameters.SourceLocation.FileSystemNodeID);
									break;

								case FileBulkOperationErrorResolution.SkipAll:
									skipAllErrors = true;
									break;
							}
						}
					}

					if (fileSystemNode != null &&
						fileSystemNode.NodeType == FileSystemNodeType.Directory)
					{
						isDirectory = true;
						fileSize = fileSystemNode.Size;
					}
				}

				if (fileSize != null)
				{
					Int64 size = fileSize.Value;

					if (size == 0)
						emptyFiles.Add(fileOperationParameters.SourceLocation.FileSystemNodeID);

					fileSizes.Add(fileOperationParameters.SourceLocation.FileSystemNodeID, size);

					totalSize += size;
					totalCount += size == 0 ? 1 : size;
				}
				else if (isDirectory.HasValue && isDirectory.Value)
				{
					nodesWithUnknownSize.Add(fileOperationParameters.SourceLocation.FileSystemNodeID);

					totalCount += 1;
				}
			}
		}
	}

	private void ReportSkippedOperation(FileOperationParameters operation)
	{
		var operations = new List<FileOperationParameters>();

		if (operation.Mode == FileOperationMode.Recursive)
			operations.AddRange(operation.Operations ?? new FileOperationParameters[0]);
		else
			operations.Add(operation);

		foreach (FileOperationParameters item in operations)
		{
			Int64 fileSize = 0;

			Int64 totalProcessedSize = 0;

			if (Parameters.OperationType == FileBulkOperationType.Move ||
				Parameters.OperationType == FileBulkOperationType.Copy)
			{
				if (item.OperationType == FileOperationType.CreateDirectory ||
					item.OperationType == FileOperationType.CreateFile)
				{
					totalProcessedSize = 1;
				}
				else if (item.SourceLocation.FileSystemNodeID != null)
				{
					lock (sizesLock)
					{
						if (fileSizes.TryGetValue(item.SourceLocation.FileSystemNodeID, out fileSize))
							totalProcessedSize = fileSize;
						else if (IsEmptyFile(item))
							totalProcessedSize = 1;
						else if (nodesWithUnknownSize.Remove(item.SourceLocation.FileSystemNodeID))
							totalProcessedSize = 1;
					}
				}
			}

			processedBytes += fileSize;
			processedQuantity += totalProcessedSize;
			processedFilesCount += 1;
		}

		TimeSpan timeRemaining = TimeSpan.Zero;

		var speed = speedProbe.ProbeSpeed2(processedBytes);

		if (speed != null)
			timeRemaining = TimeSpan.FromSeconds((totalQuantity - processedQuantity) / (speed.Value == 0.0 ? 1.0 : speed.Value));

		int totalCompletionPercentage;

		if (Parameters.OperationType == FileBulkOperationType.Move ||
			Parameters.OperationType == FileBulkOperationType.Copy)
		{
			totalCompletionPercentage = (int)(((double)processedQuantity / (double)totalQuantity) * 100);
		}
		else
		{
			totalCompletionPercentage = (int)(((double)processedFilesCount / (double)totalFilesCount) * 100);
		}

		OnProgressChanged(
			new FileBulkOperationProgressChangeEventArgs
			{
				IsTotalFilesSizeCalculated = true,
				CurrentOperation = operation,
				CurrentFileCompletionPercentage = 100,
				TotalBytes = totalBytes,
				TotalFilesCount = totalFilesCount,
				BytesProcessed = processedBytes,
				ProcessedFilesCount = processedFilesCount,
				CurrentFileSpeed = 0.0,
				TotalSpeed = speed,
				TimeRemaining = timeRemaining,
				TotalCompletionPercentage = totalCompletionPercentage
			});
	}

	private void Run(object state)
	{
		VirtualizedCode.GetRuntime().Invoke(VirtualizedCode.GetEntryPoint(), "", new object[] { this, state });
	}

	private bool ResolveTargetConflict(
		IFileSystemProvider fileSystemProvider,
		FileOperationParameters operation,
		bool overwriteAll,
		ref bool overwriteAllSelected,
		ref bool skipAll,
		ISet<String> existingTargetIDs,
		List<FileOperationParameters> skippedOperations)
	{
		if (!IsTargetConflicting(fileSystemProvider, operation, existingTargetIDs))
			return true;

		if (skipAll)
		{
			ReportSkippedOperation(operation);
			skippedOperations?.Add(operation);
			return false;
		}

		if (overwriteAll)
		{
			if (operation.TargetLocation.FileSystemNodeID != null)
				overwrittenTargets.Add(operation.TargetLocation.FileSystemNodeID);

			return true;
		}

		FileBulkOperationFileAlreadyExistsEventArgs val =
			new FileBulkOperationFileAlreadyExistsEventArgs
			{
				Resolution = FileBulkOperationFileAlreadyExistsResolution.Cancel,
				Operation = operation
			};

		OnFileAlreadyExists(val);

		switch (val.Resolution)
		{
			case FileBulkOperationFileAlreadyExistsResolution.Cancel:
			case FileBulkOperationFileAlreadyExistsResolution.CancelAll:
				Thread.CurrentThread.Abort();
				return false;

			case FileBulkOperationFileAlreadyExistsResolution.Overwrite:
				overwrittenTargets.Add(operation.TargetLocation.FileSystemNodeID);
				break;

			case FileBulkOperationFileAlreadyExistsResolution.OverwriteAll:
				overwriteAllSelected = true;
				break;

			case FileBulkOperationFileAlreadyExistsResolution.Skip:
				ReportSkippedOperation(operation);
				skippedOperations?.Add(operation);
				return false;

			case FileBulkOperationFileAlreadyExistsResolution.SkipAll:
				ReportSkippedOperation(operation);
				skippedOperations?.Add(operation);
				skipAll = true;
				return false;
		}

		return true;
	}

	private bool IsTargetConflicting(IFileSystemProvider fileSystemProvider, FileOperationParameters operation, ISet<String> existingTargetIDs)
	{
		if (fileSystemProvider == null)
			return false;

		if (operation.TargetLocation == null)
			return false;

		if (fileSystemProvider.GetNodeByID(operation.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Basic).NodeType == FileSystemNodeType.File)
			return false;

		if (overwrittenTargets.Contains(operation.TargetLocation.FileSystemNodeID))
			return false;

		if (fileSystemProvider.CompareNodesByID(operation.SourceLocation.FileSystemNodeID, operation.TargetLocation.FileSystemNodeID, IDComparisonType.Exact))
			return false;

		if (existingTargetIDs != null)
		{
			if (!existingTargetIDs.Contains(operation.TargetLocation.FileSystemNodeID))
				return false;
		}
		else
		{
			if (!fileSystemProvider.DoesNodeExist(operation.TargetLocation.FileSystemNodeID))
				return false;
		}

		return true;
	}

	private bool IsEmptyFile(FileOperationParameters operation)
	{
		if (operation == null)
			return false;

		if (Parameters.OperationType != FileBulkOperationType.Move &&
			Parameters.OperationType != FileBulkOperationType.Copy)
		{
			return false;
		}

		FileOperationLocation sourceLocation = operation.SourceLocation;

		if (sourceLocation == null || sourceLocation.FileSystemNodeID == null)
			return false;

		lock (sizesLock)
			return emptyFiles.Contains(sourceLocation.FileSystemNodeID);
	}

	private String GetSourceNodeID(FileOperationParameters operation)
	{
		if (operation == null)
			return null;

		if (operation.SourceLocation == null)
			return null;

		return operation.SourceLocation.FileSystemNodeID;
	}

	private void OnOperationProgressChanged(object sender, FileOperationProgressChangeEventArgs e)
	{
		Int32 processedCount = processedFilesCount;
		Int64 currentProcessedQuantity = processedQuantity + e.BytesTransferred;

		BatchFileOperationProgressChangeEventArgs batchProgress = e as BatchFileOperationProgressChangeEventArgs;

		if (batchProgress != null)
			processedCount += batchProgress.GetCompletedOperations().Length;

		if (Parameters.OperationType == FileBulkOperationType.Move ||
			Parameters.OperationType == FileBulkOperationType.Copy)
		{
			FileOperationProgressChangeEventArgs currentProgress = e;

			FileOperationParameters operation = currentOperation;

			if (batchProgress != null && batchProgress.GetCurrentProgress() != null)
			{
				currentProgress = batchProgress.GetCurrentProgress();
				operation = batchProgress.GetCurrentOperation();
			}

			String sourceNodeID = GetSourceNodeID(operation);

			if (sourceNodeID != null)
			{
				lock (sizesLock)
				{
					if (nodesWithUnknownSize.Remove(sourceNodeID))
					{
						totalBytes += currentProgress.TotalBytes;
						speedProbe.Agent().TotalQuantity = totalBytes;

						totalQuantity += currentProgress.TotalBytes - 1;
						fileSizes[sourceNodeID] = currentProgress.TotalBytes;

						if (currentProgress.TotalBytes == 0)
						{
							emptyFiles.Add(sourceNodeID);
							totalQuantity += 1;
						}
					}
				}
			}

			if (operation != null && currentProgress.BytesTransferred == 0 && currentProgress.TotalBytes == 0 && currentProgress.CompletionPercentage == 100)
				if (IsEmptyFile(operation))
					currentProcessedQuantity += 1;
		}

		Int32 totalCompletionPercentage;

		if (Parameters.OperationType == FileBulkOperationType.Move ||
			Parameters.OperationType == FileBulkOperationType.Copy)
		{
			totalCompletionPercentage = (Int32)(((double)currentProcessedQuantity / (double)totalQuantity) * 100);
		}
		else
		{
			totalCompletionPercentage = (Int32)(((double)processedCount / (double)totalFilesCount) * 100);
		}

		Int64 bytesProcessed = processedBytes + e.BytesTransferred;

		TimeSpan timeRemaining = TimeSpan.Zero;

		Double? speed = speedProbe.ProbeSpeed2(bytesProcessed);

		if (speed != null)
		{
			double speedValue = speed.Value;

			speed = speedValue;

			timeRemaining =
				Double.IsNaN(speedValue) ? TimeSpan.MaxValue : TimeSpan.FromSeconds((totalQuantity - currentProcessedQuantity) / (speedValue == 0.0 ? 1.0 : speedValue));
		}

		OnProgressChanged(
			new FileBulkOperationProgressChangeEventArgs
			{
				IsTotalFilesSizeCalculated = true,
				CurrentOperation = currentOperation,
				CurrentFileCompletionPercentage = e.CompletionPercentage,
				TotalBytes = totalBytes,
				TotalFilesCount = totalFilesCount,
				BytesProcessed = bytesProcessed,
				ProcessedFilesCount = processedCount,
				CurrentFileSpeed = e.Speed,
				TotalSpeed = speed,
				TimeRemaining = timeRemaining,
				TotalCompletionPercentage = totalCompletionPercentage
			});
	}

	private void OnOperationStopped(object sender, FileOperationStopEventArgs e)
	{
		var operations = new List<FileOperationParameters>();

		BatchFileOperationStopEventArgs batchStop = e as BatchFileOperationStopEventArgs;

		if (batchStop != null)
			operations.AddRange(batchStop.GetOperations() ?? new FileOperationParameters[0]);

		switch (e.Reason)
		{
			case FileOperationStopReason.Successful:
				{
					if (batchStop == null)
						operations.Add(currentOperation);

					if (Parameters.OperationType == FileBulkOperationType.Move ||
						Parameters.OperationType == FileBulkOperationType.Copy)
					{
						lock (sizesLock)
						{
							foreach (FileOperationParameters fileOperationParameters in operations)
							{
								if (fileOperationParameters.OperationType == FileOperationType.CreateDirectory ||
									fileOperationParameters.OperationType == FileOperationType.CreateFile)
								{
									processedQuantity += 1;
									continue;
								}

								String sourceNodeID = GetSourceNodeID(fileOperationParameters);

								if (sourceNodeID != null)
								{
									nodesWithUnknownSize.Remove(sourceNodeID);

									if (IsEmptyFile(fileOperationParameters))
										processedQuantity += 1;

									if (fileSizes.TryGetValue(sourceNodeID, out Int64 size))
									{
										processedBytes += size;
										processedQuantity += size;
									}
								}
							}
						}
					}

					if (currentOperation.Mode == FileOperationMode.NonRecursive)
						processedFilesCount += 1;
					else
						processedFilesCount += batchStop?.GetProcessedCount() ?? currentOperation.Operations.Length;

					CompleteOperation(operations, false);
				}
				break;

			case FileOperationStopReason.Error:
				{
					if (skipAllErrors)
					{
						CompleteOperation(operations, true);
						break;
					}

					if (currentOperation.SourceLocation.FileSystemNodeID != null &&
						skippedSources.Contains(currentOperation.SourceLocation.FileSystemNodeID))
					{
						break;
					}

					var ebea =
						new FileBulkOperationErrorEventArgs
						{
							Operation = e.Operation ?? currentOperation,
							Exception = e.Exception
						};

					OnErrorOccured(ebea);

					switch (ebea.Resolution)
					{
						case FileBulkOperationErrorResolution.Cancel:
						case FileBulkOperationErrorResolution.CancelAll:
							CompleteOperation(operations, false);
							Cancel();
							break;

						case FileBulkOperationErrorResolution.Retry:
							retryRequested = true;
							break;

						case FileBulkOperationErrorResolution.Skip:
							CompleteOperation(operations, true);
							break;

						case FileBulkOperationErrorResolution.SkipAll:
							skipAllErrors = true;
							CompleteOperation(operations, true);
							break;
					}
				}
				break;

			case FileOperationStopReason.Canceled:
				CompleteOperation(operations, false);
				Cancel();
				break;
		}

		lock (completionLock)
		{
			operationCompleted = true;
			Monitor.Pulse(completionLock);
		}
	}

	private void CompleteOperation(IEnumerable<FileOperationParameters> operations, bool skipped)
	{
		if (skipped)
			ReportSkippedOperation(currentOperation);

		runningAgents.Remove(currentOperation);
		processedOperations.AddRange(operations);
	}

	/// <summary>
	/// Cancels this instance.
	/// </summary>
	public void Cancel()
	{
		if (!IsRunning)
			return;

		lock (this)
			workerThread.Abort();
	}

	/// <summary>
	/// Gets a value indicating whether this instance is running.
	/// </summary>
	/// <value>
	///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
	/// </value>
	public bool IsRunning
	{
		get { return isRunning; }
	}

	/// <summary>
	/// Occurs when [progress changed].
	/// </summary>
	public event EventHandler<FileBulkOperationProgressChangeEventArgs> ProgressChanged;

	private void OnProgressChanged(FileBulkOperationProgressChangeEventArgs e)
	{
		ProgressChanged?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [file already exists].
	/// </summary>
	public event EventHandler<FileBulkOperationFileAlreadyExistsEventArgs> FileAlreadyExists;

	private void OnFileAlreadyExists(FileBulkOperationFileAlreadyExistsEventArgs e)
	{
		FileAlreadyExists?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [error occured].
	/// </summary>
	public event EventHandler<FileBulkOperationErrorEventArgs> ErrorOccured;

	private void OnErrorOccured(FileBulkOperationErrorEventArgs e)
	{
		ErrorOccured?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [stopped].
	/// </summary>
	public event EventHandler<FileBulkOperationStopEventArgs> Stopped;

	private void OnStopped(FileBulkOperationStopEventArgs e)
	{
		Stopped?.Invoke(this, e);
	}
}
