/*
 * Runs a list of file operations on a background worker thread, asking listeners how to settle
 * target conflicts and errors and reporting combined progress. Start launches Run, which resolves
 * the providers, computes totals for copy and move through CalculateTotals, settles conflicts
 * through ResolveTargetConflict and hands each item to RunOperationWithRetry. RunOperation obtains
 * a per-operation agent, subscribes to its events and blocks on completionLock until
 * OnOperationStopped commits the results and signals it. Counters and size collections are shared
 * by the worker and the agent callbacks, with sizesLock taken around most size updates. Cancel
 * aborts the worker thread, and Run catches the abort to cancel running agents and report
 * Cancelled.
 */
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Shell;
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
	/// <summary>
	/// Filled by the composition container through [Import]; these stay null on an instance that
	/// was never composed.
	/// </summary>
	[Import]
	private ISpeedMeasurementService speedMeasurementService;
	[Import]
	private IBackgroundOperationsService backgroundOperationService;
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
	/// <summary>
	/// Paired with operationCompleted as a handshake: RunOperation waits on this lock until
	/// OnOperationStopped sets the flag and pulses.
	/// </summary>
	private object completionLock = new Object();
	/// <summary>
	/// Volatile because IsRunning reads it from other threads while the worker clears it at the end
	/// of Run.
	/// </summary>
	private volatile bool isRunning;
	private bool operationCompleted;
	/// <summary>
	/// Taken around reads and updates of fileSizes, nodesWithUnknownSize and emptyFiles in the
	/// skip, progress and stop handlers.
	/// </summary>
	private object sizesLock = new Object();
	private long totalBytes;
	/// <summary>
	/// Copy and move progress unit: bytes of sized files plus one unit for each empty file,
	/// directory creation or node of unknown size. Example: a 100-byte file, an empty file and one
	/// CreateDirectory give 102 units and 100 total bytes.
	/// </summary>
	private long totalQuantity;
	/// <summary>
	/// Each single item counts as one and each group as its number of sub-operations; this is the
	/// percentage basis for operation types other than copy and move.
	/// </summary>
	private int totalFilesCount;
	private long processedBytes;
	private long processedQuantity;
	private int processedFilesCount;
	/// <summary>
	/// Set by OnOperationStopped when a failure is answered with Retry; RunOperationWithRetry
	/// repeats the operation while it is set.
	/// </summary>
	private bool retryRequested;
	/// <summary>
	/// Once set, later failures are treated as skipped without raising ErrorOccured for the rest of
	/// the run.
	/// </summary>
	private bool skipAllErrors;
	private volatile bool cancelRequested;
	/// <summary>
	/// The operation whose agent is running; progress and stop callbacks attribute their figures to
	/// it.
	/// </summary>
	private FileOperationParameters currentOperation;
	SpeedProbe speedProbe;
	private Thread workerThread;
	/// <summary>
	/// Keyed by source node ID; sizes come from the FileSize annotation, a provider lookup, or the
	/// first progress report of a node of unknown size.
	/// </summary>
	private Dictionary<String, Int64> fileSizes = new Dictionary<String, Int64>();
	/// <summary>
	/// Nodes counted as a single unit until their real size arrives in a progress report.
	/// </summary>
	private HashSet<String> nodesWithUnknownSize = new HashSet<String>();
	private HashSet<String> emptyFiles = new HashSet<String>();
	/// <summary>
	/// Targets the listener agreed to overwrite; IsTargetConflicting stops reporting them as
	/// conflicts.
	/// </summary>
	private HashSet<String> overwrittenTargets = new HashSet<String>();
	/// <summary>
	/// Sources the listener skipped during size calculation; Run credits them as skipped instead of
	/// running them.
	/// </summary>
	private HashSet<String> skippedSources = new HashSet<String>();
	private List<FileOperationParameters> processedOperations = new List<FileOperationParameters>();
	/// <summary>
	/// Lets the abort handler in Run unsubscribe from and cancel agents that are still active.
	/// </summary>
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
		// Starting twice is rejected; the flag is cleared only at the very end of Run.
		if (IsRunning)
			throw new InvalidOperationException();

		// SetParameters must come first, since a null Parameters throws here. An empty list
		// completes synchronously on the caller's thread, with no worker thread and no background
		// registration.
		if (Parameters.OperationItems.Length == 0)
		{
			OnStopped(
				new FileBulkOperationStopEventArgs
				{
					Reason = FileBulkOperationStopReason.Completed
				});
			return;
		}

		// A background thread does not keep the process alive on exit.
		Thread thread = new Thread(Run) { IsBackground = true };
		// Published under lock(this) because Cancel aborts workerThread under the same lock.
		lock (this)
			workerThread = thread;

		// Set before the thread starts so IsRunning is already true when Start returns.
		isRunning = true;
		thread.Start(Parameters);
	}

	private void CalculateTotals(
		IFileSystemProvider fileSystemProvider,
		FileBulkOperationParameters bulkParameters,
		out Int64 totalSize,
		out Int64 totalCount)
	{
		CalculateTotals(fileSystemProvider, bulkParameters.OperationItems, true, out totalSize, out totalCount);
	}

	/// <summary>
	/// Sums bytes and progress units over a list, recursing into each group's sub-operations. Both
	/// outputs stay zero when the list is null.
	/// </summary>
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

			// A directory creation adds one unit and no bytes.
			if (fileOperationParameters.OperationType == FileOperationType.CreateDirectory)
			{
				totalCount += 1;
				continue;
			}

			if (fileOperationParameters.Mode != FileOperationMode.Single)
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
				// The annotation spares a provider query; its value is unboxed straight to Int64,
				// so a boxed value of another type throws InvalidCastException.
				Int64? fileSize =
					fileOperationParameters.Annotations.TryGetValue(PropertyKeys.FileSize, out object sizeAnnotation) ?
					(Int64)sizeAnnotation :
					(Int64?)null;

				bool? isDirectory = null;

				if (fileSize == null)
				{
					IFileSystemNode fileSystemNode = null;

					try
					{
						FileSystemNodeProperties requestedFilePropertySet = FileSystemNodeProperties.Type | FileSystemNodeProperties.Size;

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

							// Cancel aborts this thread and unwinds into Run's abort handler; Skip
							// records the source so Run credits it as skipped; SkipAll silences
							// later questions.
							switch (ebea.Resolution)
							{
								case FileBulkOperationErrorResolution.Cancel:
									Thread.CurrentThread.Abort();
									break;

								case FileBulkOperationErrorResolution.Retry:
									// The loop's increment then revisits the same item: at index 3
									// this gives 2, and the loop moves back to 3.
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

					// A lookup that failed leaves the node null, so the item gets no size and,
					// unless the branch below applies, contributes nothing.
					if (fileSystemNode != null &&
						fileSystemNode.NodeType == FileSystemNodeType.File)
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

					// A source node ID appearing twice makes Add throw ArgumentException, which
					// Run turns into an Error stop.
					fileSizes.Add(fileOperationParameters.SourceLocation.FileSystemNodeID, size);

					totalSize += size;
					// An empty file still counts as one unit so its completion moves the bar: 0
					// bytes gives 1 unit, while 4096 bytes gives 4096.
					totalCount += size == 0 ? 1 : size;
				}
				else if (isDirectory.HasValue && isDirectory.Value)
				{
					// The single placeholder unit is replaced by the real size in
					// OnOperationProgressChanged.
					nodesWithUnknownSize.Add(fileOperationParameters.SourceLocation.FileSystemNodeID);

					totalCount += 1;
				}
			}
		}
	}

	/// <summary>
	/// Credits a skipped operation, or each sub-operation of a group, as processed so the
	/// percentage and remaining time can still reach the end. It then raises a progress event with
	/// the current file at 100%.
	/// </summary>
	private void ReportSkippedOperation(FileOperationParameters operation)
	{
		var operations = new List<FileOperationParameters>();

		if (operation.Mode != FileOperationMode.Single)
			operations.AddRange(operation.Operations ?? new FileOperationParameters[0]);
		else
			operations.Add(operation);

		foreach (FileOperationParameters item in operations)
		{
			Int64 fileSize = 0;

			Int64 totalProcessedSize = 0;

			// Only copy and move track bytes and units; other types only advance the file count.
			if (Parameters.OperationType == FileBulkOperationType.Move ||
				Parameters.OperationType == FileBulkOperationType.Copy)
			{
				if (item.OperationType == FileOperationType.CreateDirectory)
				{
					totalProcessedSize = 1;
				}
				else if (item.SourceLocation.FileSystemNodeID != null)
				{
					// Monitor locks are reentrant, so the IsEmptyFile call inside this block can
					// take sizesLock again.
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

		// A null speed leaves the remaining time at zero, while NaN means the speed is unknown and
		// gives TimeSpan.MaxValue.
		var speed = speedProbe.ProbeSpeed2(processedBytes);

		if (speed != null)
			timeRemaining = Double.IsNaN(speed.Value) ? TimeSpan.MaxValue : TimeSpan.FromSeconds((totalQuantity - processedQuantity) / (speed.Value == 0.0 ? 1.0 : speed.Value));

		int totalCompletionPercentage;

		if (Parameters.OperationType == FileBulkOperationType.Move ||
			Parameters.OperationType == FileBulkOperationType.Copy)
		{
			// Example: 51 of 102 units gives 50; the cast truncates.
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

	// Written anew: the obfuscator replaced the original body.
	private void Run(object state)
	{
		// Runs on the worker thread. The reason starts as Completed and is replaced by Cancelled
		// or Error by the handlers below.
		var bulkParameters = (FileBulkOperationParameters)state;
		var stopEventArgs = new FileBulkOperationStopEventArgs { Reason = FileBulkOperationStopReason.Completed };
		bool isCopyOrMove = bulkParameters.OperationType == FileBulkOperationType.Copy || bulkParameters.OperationType == FileBulkOperationType.Move;

		// Paired with the unregistration in finally, so an error or an abort still removes the
		// registration.
		backgroundOperationService.RegisterOperation(this);
		try
		{
			IFileSystemProvider sourceProvider = fileSystemProviderService.GetProvider(bulkParameters.SourceProject, bulkParameters.SourceServiceName);
			// Only copy and move need a target; a null provider makes IsTargetConflicting report
			// no conflict.
			IFileSystemProvider targetProvider = isCopyOrMove ? fileSystemProviderService.GetProvider(bulkParameters.TargetProject, bulkParameters.TargetServiceName) : null;

			context?.OnStart();

			// Groups whose Operations is null count as zero files.
			totalFilesCount = bulkParameters.OperationItems.Sum(item => item.Mode == FileOperationMode.Single ? 1 : item.Operations?.Length ?? 0);
			if (isCopyOrMove)
				CalculateTotals(sourceProvider, bulkParameters, out totalBytes, out totalQuantity);

			// Created after the totals so the speed agent starts from totalBytes; nodes of unknown
			// size later raise that total through speedProbe.Agent.TotalQuantity.
			speedProbe = new SpeedProbe(speedMeasurementService.GetSpeedMeasurementAgent(totalBytes));

			bool overwriteAll = false;
			bool skipAll = false;

			foreach (FileOperationParameters operation in bulkParameters.OperationItems)
			{
				String sourceNodeID = GetSourceNodeID(operation);

				// Sources skipped while computing sizes are credited, not run.
				if (sourceNodeID != null && skippedSources.Contains(sourceNodeID))
				{
					ReportSkippedOperation(operation);
					continue;
				}

				// A move keeps the source folders that still hold a file it did not move (skipped or failed).
				if (bulkParameters.OperationType == FileBulkOperationType.Move && operation.OperationType == FileOperationType.Delete && sourceNodeID != null &&
					sourceProvider.GetNodeByID(sourceNodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.Container &&
					sourceProvider.GetChildNodeIDs(sourceNodeID, new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren, NodeTypeFilter = FileSystemNodeType.File, Flags = FileSystemChildNodeRetrievalFlags.Hidden | FileSystemChildNodeRetrievalFlags.System }).Any())
				{
					ReportSkippedOperation(operation);
					continue;
				}

				// Target conflicts are only checked for copy and move.
				if (isCopyOrMove)
				{
					if (operation.Mode == FileOperationMode.Single)
					{
						// A single operation whose conflict ends in a skip is not run; a Cancel
						// answer aborts the thread inside this call.
						if (!ResolveTargetConflict(targetProvider, operation, overwriteAll, ref overwriteAll, ref skipAll, null, null))
							continue;
					}
					else if (operation.Operations != null)
					{
						// Each item of a group is checked on its own. The skipped ones are then
						// removed from the group's Operations array, which changes the caller's
						// parameters, and a group left empty is not run.
						var skippedOperations = new List<FileOperationParameters>();

						foreach (FileOperationParameters item in operation.Operations)
							ResolveTargetConflict(targetProvider, item, overwriteAll, ref overwriteAll, ref skipAll, null, skippedOperations);

						// Except compares with the default equality of FileOperationParameters and
						// also yields distinct elements, so duplicate entries collapse to one.
						operation.Operations = operation.Operations.Except(skippedOperations).ToArray();

						if (operation.Operations.Length == 0)
							continue;
					}
				}

				context?.OnBeforeOperation(operation);
				RunOperationWithRetry(operation);
			}

			context?.OnFinish();
		}
		catch (ThreadAbortException)
		{
			// ResetAbort keeps the abort from being rethrown at the end of this catch, so Run can
			// go on to raise Stopped.
			Thread.ResetAbort();

			// Iterates over a copy, and each agent is unsubscribed before Cancel so its final stop
			// report never reaches this object.
			foreach (IFileOperationAgent agent in runningAgents.Values.ToArray())
			{
				agent.ProgressChanged -= OnOperationProgressChanged;
				agent.Stopped -= OnOperationStopped;
				agent.Cancel();
			}

			context?.OnCancel();
			stopEventArgs.Reason = FileBulkOperationStopReason.Cancelled;
		}
		catch (Exception ex)
		{
			// Any other exception ends the run with Error and the exception attached; the
			// remaining items are not run.
			stopEventArgs.Reason = FileBulkOperationStopReason.Error;
			stopEventArgs.Exception = ex;
		}
		finally
		{
			backgroundOperationService.UnregisterOperation(this);
		}

		// Runs after every path. isRunning clears before Stopped is raised, so a Stopped handler
		// can call Start again.
		stopEventArgs.CompletedOperations = processedOperations.ToArray();
		isRunning = false;
		OnStopped(stopEventArgs);
	}

	/// <summary>
	/// The flag is reset before each attempt, so the loop repeats only when the latest attempt's
	/// failure was answered with Retry.
	/// </summary>
	private void RunOperationWithRetry(FileOperationParameters operation)
	{
		do
		{
			retryRequested = false;
			RunOperation(operation);
		}
		while (retryRequested);
	}

	private void RunOperation(FileOperationParameters operation)
	{
		IFileOperationAgent agent = null;
		Exception startException = null;

		// Cleared before anything starts so a completion from the previous operation cannot
		// release this operation's wait.
		lock (completionLock)
			operationCompleted = false;

		try
		{
			agent = fileOperationsService.GetFileOperationAgent(operation);
		}
		catch (Exception ex)
		{
			// A failed lookup is kept and reported below as a Failure, the same way as a failed
			// start.
			startException = ex;
		}

		// A group no agent takes as a whole runs one operation at a time.
		if (agent == null && operation.Mode != FileOperationMode.Single && operation.Operations != null)
		{
			// Each sub-operation gets its own retry loop and completion wait; the group itself
			// never becomes currentOperation.
			foreach (FileOperationParameters item in operation.Operations)
				RunOperationWithRetry(item);
			return;
		}

		// Set before Start so callbacks raised during Start are attributed to this operation.
		currentOperation = operation;

		if (agent != null)
		{
			runningAgents[operation] = agent;
			agent.ProgressChanged += OnOperationProgressChanged;
			agent.Stopped += OnOperationStopped;

			try
			{
				agent.Start();
			}
			catch (Exception ex)
			{
				// Handlers are removed so the failing agent cannot report as well, and the start
				// failure then goes through the same stop path as a reported failure.
				agent.ProgressChanged -= OnOperationProgressChanged;
				agent.Stopped -= OnOperationStopped;
				startException = ex;
			}
		}

		// The failure is routed through OnOperationStopped so the error question, the retry flag
		// and the completion signal behave as for an agent-reported failure.
		if (startException != null)
			OnOperationStopped(agent, new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = startException, Operation = operation });

		lock (completionLock)
		{
			// Looping on the flag covers both spurious wakeups and a signal sent before this
			// thread began waiting.
			while (!operationCompleted)
				Monitor.Wait(completionLock);
		}

		if (agent != null)
		{
			// Unsubscribed after completion so late events from this agent cannot affect the next
			// operation.
			agent.ProgressChanged -= OnOperationProgressChanged;
			agent.Stopped -= OnOperationStopped;
		}
	}

	/// <summary>
	/// Returns true when the operation should run and false when it was skipped. overwriteAll is
	/// the choice as of the call, while an OverwriteAll answer is written through
	/// overwriteAllSelected and applies to later calls.
	/// </summary>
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

		// Checked before overwriteAll, so an earlier SkipAll wins over OverwriteAll.
		if (skipAll)
		{
			ReportSkippedOperation(operation);
			skippedOperations?.Add(operation);
			return false;
		}

		if (overwriteAll)
		{
			// Remembered so a later check of the same target does not report a conflict again.
			if (operation.TargetLocation.FileSystemNodeID != null)
				overwrittenTargets.Add(operation.TargetLocation.FileSystemNodeID);

			return true;
		}

		// Resolution starts as Cancel, so with no handler, or one that leaves it unchanged, a
		// conflict aborts the run.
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
				// Abort throws ThreadAbortException on the worker, so the return is not reached
				// and Run ends with Cancelled.
				Thread.CurrentThread.Abort();
				return false;

			case FileBulkOperationFileAlreadyExistsResolution.Overwrite:
				overwrittenTargets.Add(operation.TargetLocation.FileSystemNodeID);
				break;

			case FileBulkOperationFileAlreadyExistsResolution.OverwriteAll:
				// Unlike Overwrite, this target is not added to overwrittenTargets; the caller's
				// flag covers later conflicts.
				overwriteAllSelected = true;
				break;

			case FileBulkOperationFileAlreadyExistsResolution.Skip:
				ReportSkippedOperation(operation);
				skippedOperations?.Add(operation);
				return false;

			case FileBulkOperationFileAlreadyExistsResolution.SkipAll:
				ReportSkippedOperation(operation);
				skippedOperations?.Add(operation);
				// Later conflicts are then skipped without raising FileAlreadyExists.
				skipAll = true;
				return false;
		}

		return true;
	}

	/// <summary>
	/// Reports a conflict only when there is a provider and a target, the target is a file that was
	/// not already approved for overwrite, it is not the source node itself, and it exists.
	/// Containers never conflict.
	/// </summary>
	private bool IsTargetConflicting(IFileSystemProvider fileSystemProvider, FileOperationParameters operation, ISet<String> existingTargetIDs)
	{
		if (fileSystemProvider == null)
			return false;

		if (operation.TargetLocation == null)
			return false;

		if (fileSystemProvider.GetNodeByID(operation.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File)
			return false;

		if (overwrittenTargets.Contains(operation.TargetLocation.FileSystemNodeID))
			return false;

		if (fileSystemProvider.CompareNodesByID(operation.SourceLocation.FileSystemNodeID, operation.TargetLocation.FileSystemNodeID, IDComparisonType.Default))
			return false;

		// A caller can pass known target IDs to avoid a provider query per node; Run always passes
		// null.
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

	/// <summary>
	/// True only for copy and move when the source was recorded as a zero-size file.
	/// </summary>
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

	/// <summary>
	/// Returns null when the operation or its source location is missing.
	/// </summary>
	private String GetSourceNodeID(FileOperationParameters operation)
	{
		if (operation == null)
			return null;

		if (operation.SourceLocation == null)
			return null;

		return operation.SourceLocation.FileSystemNodeID;
	}

	/// <summary>
	/// Combines the committed counters with the in-flight agent's figures without storing them; the
	/// commit happens in OnOperationStopped. Example: 500 committed units plus 120 bytes
	/// transferred report 620.
	/// </summary>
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
				// For a batch, the inner file's progress and operation replace the outer ones.
				currentProgress = batchProgress.GetCurrentProgress();
				operation = batchProgress.GetCurrentOperation();
			}

			String sourceNodeID = GetSourceNodeID(operation);

			if (sourceNodeID != null)
			{
				lock (sizesLock)
				{
					// The first report for a node of unknown size swaps its placeholder unit for
					// the real size. Example: at 10 units, a 300-byte report adds 299 to give 309;
					// a 0-byte report adds -1 then +1, leaving 10, and marks the file empty.
					if (nodesWithUnknownSize.Remove(sourceNodeID))
					{
						totalBytes += currentProgress.TotalBytes;
						// Keeps the speed agent's total in step with the corrected byte total.
						speedProbe.Agent.TotalQuantity = totalBytes;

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

			// A finished empty file, at 0 of 0 bytes and 100%, counts its single unit, matching
			// the unit credited when it stops.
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

			// Same estimate as in ReportSkippedOperation, using the in-flight unit count.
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
		// An agent interrupted by the cancel reports it once more: that is no new question.
		if (cancelRequested)
			return;

		// A batch stop lists its own operations; for a single agent, currentOperation is added
		// only on success.
		var operations = new List<FileOperationParameters>();

		BatchFileOperationStopEventArgs batchStop = e as BatchFileOperationStopEventArgs;

		if (batchStop != null)
			operations.AddRange(batchStop.GetOperations() ?? new FileOperationParameters[0]);

		switch (e.Reason)
		{
			case FileOperationStopReason.Success:
				{
					if (batchStop == null)
						operations.Add(currentOperation);

					if (Parameters.OperationType == FileBulkOperationType.Move ||
						Parameters.OperationType == FileBulkOperationType.Copy)
					{
						// Commits the finished work: one unit per directory creation, one unit per
						// empty file, and bytes plus units for each sized file. A node of unknown
						// size that never reported progress gets no byte credit.
						lock (sizesLock)
						{
							foreach (FileOperationParameters fileOperationParameters in operations)
							{
								if (fileOperationParameters.OperationType == FileOperationType.CreateDirectory)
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

					// A group adds the batch's processed count when available, otherwise its full
					// length.
					if (currentOperation.Mode == FileOperationMode.Single)
						processedFilesCount += 1;
					else
						processedFilesCount += batchStop?.GetProcessedCount() ?? currentOperation.Operations.Length;

					CompleteOperation(operations, false);
				}
				break;

			case FileOperationStopReason.Failure:
				{
					// Under SkipAll a failure is recorded as skipped without asking.
					if (skipAllErrors)
					{
						CompleteOperation(operations, true);
						break;
					}

					// A source skipped during sizing is neither asked about nor recorded; the wait
					// is still released below.
					if (currentOperation.SourceLocation?.FileSystemNodeID != null &&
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
							// Recorded first, then Cancel aborts the worker thread.
							CompleteOperation(operations, false);
							Cancel();
							break;

						case FileBulkOperationErrorResolution.Retry:
							// Nothing is recorded; once the wait releases, RunOperationWithRetry
							// runs the same operation again.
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

			case FileOperationStopReason.Cancel:
				CompleteOperation(operations, false);
				Cancel();
				break;
		}

		// Reached after every resolution that does not abort the calling thread. Setting the flag
		// under the lock before Pulse lets a waiter that has not yet begun waiting see the flag
		// instead of missing the signal.
		lock (completionLock)
		{
			operationCompleted = true;
			Monitor.Pulse(completionLock);
		}
	}

	/// <summary>
	/// A skip first credits currentOperation through ReportSkippedOperation. The listed operations
	/// are added to the completed list in both cases.
	/// </summary>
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
		// Has no effect when nothing is running.
		if (!IsRunning)
			return;

		// Set before the abort so stop reports from interrupted agents are ignored by
		// OnOperationStopped.
		cancelRequested = true;
		// Taken under the same lock as the assignment in Start.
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
		// Raised on the thread that reports the progress: the worker for skipped operations, and
		// the thread that raised the agent's event for live progress.
		ProgressChanged?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [file already exists].
	/// </summary>
	public event EventHandler<FileBulkOperationFileAlreadyExistsEventArgs> FileAlreadyExists;

	private void OnFileAlreadyExists(FileBulkOperationFileAlreadyExistsEventArgs e)
	{
		// Handlers run synchronously, and ResolveTargetConflict reads the Resolution they set once
		// this returns.
		FileAlreadyExists?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [error occured].
	/// </summary>
	public event EventHandler<FileBulkOperationErrorEventArgs> ErrorOccured;

	private void OnErrorOccured(FileBulkOperationErrorEventArgs e)
	{
		// Called from both the size calculation and the stop handler; each reads the Resolution
		// after the handlers return.
		ErrorOccured?.Invoke(this, e);
	}

	/// <summary>
	/// Occurs when [stopped].
	/// </summary>
	public event EventHandler<FileBulkOperationStopEventArgs> Stopped;

	private void OnStopped(FileBulkOperationStopEventArgs e)
	{
		// Raised from the worker after isRunning clears, or synchronously from Start for an empty
		// list.
		Stopped?.Invoke(this, e);
	}
}
