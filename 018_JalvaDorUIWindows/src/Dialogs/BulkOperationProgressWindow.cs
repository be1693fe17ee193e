/*
 * Shows progress for a bulk file operation in a WPF window. The operation is driven either by a
 * controller that moves through a preparation phase and then an operation phase, or by an
 * operation agent attached on its own. Controller phase events switch the layout and bind the
 * agent for each phase. Agent progress events keep only the newest snapshot and schedule a
 * frame-limited UpdateProgress, which redraws paths, icons, details text, progress bar, taskbar
 * and title. Errors and name conflicts cancel and wait before showing their own UI. Closing runs
 * over several passes counted by closeAttempts, so cancelling, the last progress animation and
 * hiding all happen before the real close.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using App.Shell;
using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Shell;
using JalvaDor.UI.Windows.Presentation;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Images;
using JalvaDor.UI.Windows.Presentation.Utilities.ProgressBar;
using JalvaDor.UI.Windows.Utilities;
using JalvaDor.UI.Windows.Utilities.Win32;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for BulkOperationProgressWindow.xaml
	/// </summary>
	internal sealed partial class BulkOperationProgressWindow : ItemLimitedGridBase, IInitializable
	{
		/// <summary>
		/// Supplies the title, short name and description for each operation type, used in the
		/// title bar, primary text and details text.
		/// </summary>
		[Import]
		private BulkOperationLabels module;

		/// <summary>
		/// Set only through SetController. When non-null it hands out the preparation and operation
		/// agents, and its Stopped event replaces the agent's own Stopped event.
		/// </summary>
		private IFileBulkOperationController controller;

		/// <summary>
		/// Filled by the controller's Stopped event. OnClosing treats a close with neither this nor
		/// stopReason set as a cancel request, not as the end of the operation.
		/// </summary>
		private FileBulkOperationControllerStopReason? fileBulkOperationControllerStopReason;

		/// <summary>
		/// One instance is reused for every FrameLimitedBeginInvoke call that schedules a progress
		/// redraw.
		/// </summary>
		private readonly FrameLimitedActionState progressUpdatedFrameLimitedActionState = new FrameLimitedActionState();

		/// <summary>
		/// The preparation agent taken from the controller when the preparation phase starts.
		/// UpdateTitle reads its OperationType.
		/// </summary>
		private IFileBulkOperationPreparationAgent agent2;

		/// <summary>
		/// The operation agent. Its Parameters give the providers, the title annotation and the
		/// operation type that the text and layout checks depend on.
		/// </summary>
		private IFileBulkOperationAgent agent;

		[Import]
        private IComponentCompositionService compositionService;

		/// <summary>
		/// Resolves the node IDs of source locations into paths. Set again each time the agent
		/// changes.
		/// </summary>
		private IFileSystemProvider provider;

		/// <summary>
		/// Null for Delete operations. Code that reads target nodes checks that the operation is
		/// not a delete or that a target location exists before using it.
		/// </summary>
		private IFileSystemProvider targetProvider;

		[Import]
		private IFileSystemProviderService providerService;

		[Import]
		private IMessageBoxService messageBoxService;

		[Import]
		private IDataFormattingService dataFormattingService;

		[Import]
		private IFileSystemUISupportService fileSystemUISupportService;

		[Import]
		private IShellService shellService;

		/// <summary>
		/// Only the latest snapshot is kept, and each event overwrites the one before it.
		/// UpdateProgress and OnClosing read it from the UI side.
		/// </summary>
		private volatile FileBulkOperationProgressChangeEventArgs progressChangeEventArgs;

		/// <summary>
		/// Latches to true once real progress is seen, and from then on the bar is determinate.
		/// Entering the preparation phase resets it so the bar can stay indeterminate again.
		/// </summary>
		private volatile bool totalProgressUpdated;

		/// <summary>
		/// Set by Cancel. UpdateProgress then returns early, so later progress events cannot
		/// overwrite the cancelling text.
		/// </summary>
		private bool processCanceledByUser;

		/// <summary>
		/// The stop reason from the agent's own Stopped event, used only when no controller is set.
		/// </summary>
		private FileBulkOperationStopReason? stopReason;

		/// <summary>
		/// Counts the stages of closing: at 0 the progress is finished, at 1 the window is hidden,
		/// and from 2 on the close goes ahead.
		/// </summary>
		private int closeAttempts;

		public BulkOperationProgressWindow()
		{
			InitializeComponent();
			// OnLoaded moves keyboard focus into the window's content.
			base.Loaded += OnLoaded;
		}

		public IFileBulkOperationController GetController()
		{
			return controller;
		}

		public void SetController(IFileBulkOperationController value)
		{
			// An agent that is already set means the window is bound, either directly or through a
			// controller's operation phase, so binding a controller is refused.
			if (agent != null)
			{
				throw new InvalidOperationException(ResourceStrings.GetString(1711085238));
			}
			if (this.controller == value)
			{
				return;
			}
			if (this.controller != null)
			{
				this.controller.PhaseChanging -= OnControllerPhaseChanging;
				this.controller.PhaseChanged -= OnControllerPhaseChanged;
				this.controller.Stopped -= OnControllerStopped;
			}
			this.controller = value;
			if (this.controller != null)
			{
				this.controller.PhaseChanging += OnControllerPhaseChanging;
				this.controller.PhaseChanged += OnControllerPhaseChanged;
				this.controller.Stopped += OnControllerStopped;
			}
			// Applies the controller's current phase at once instead of waiting for the next
			// PhaseChanging. In the preparation phase this also sets agent2, which UpdateTitle on
			// the next line needs.
			SetPhase(this.controller.Phase);
			UpdateTitle();
		}

		private void OnControllerPhaseChanging(object sender, FileBulkOperationControllerPhaseChangingEventArgs e)
		{
			// Uses NewPhase from the changing event so the layout switches before the phase change
			// completes. The title waits for PhaseChanged.
			SetPhase(e.NewPhase);
		}

		private void OnControllerPhaseChanged(object sender, EventArgs e)
		{
			UpdateTitle();
		}

		private void OnControllerStopped(object sender, FileBulkOperationControllerStopEventArgs e)
		{
			// RequestStop runs at once on the raising thread, but completion is posted to the
			// dispatcher. A window that is not loaded skips completion.
			RequestStop();
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				if (!IsLoaded)
				{
					return;
				}
				try
				{
					// Recorded before completing, so a close that follows finds a reason and takes
					// the animated close path instead of cancelling.
					fileBulkOperationControllerStopReason = e.Reason;
					CompleteWithResult(default(bool?));
				}
				catch
				{
				}
			});
		}

		private void SetPhase(FileBulkOperationControllerPhases phase)
		{
			if (controller != null)
			{
				// Dispatcher.Invoke is synchronous, so the phase's UI and agent are in place
				// before the controller's event returns. Phases other than these two are ignored.
				if (phase == FileBulkOperationControllerPhases.Preparation)
				{
					// Resets the latch so the bar returns to indeterminate until the new phase
					// reports progress.
					totalProgressUpdated = false;
					base.Dispatcher.Invoke(delegate
					{
						ApplyPreparationPhaseUIChanges();
					});
				}
				else if (phase == FileBulkOperationControllerPhases.Operation)
				{
					base.Dispatcher.Invoke(delegate
					{
						ApplyOperationPhaseUIChanges();
					});
				}
			}
		}

		void IInitializable.Initialize()
		{
			BeginWait();
		}

		private IFileBulkOperationPreparationAgent GetPreparationAgent()
		{
			return agent2;
		}

		/// <summary>
		/// Same detach-then-attach pattern as SetController. Only the preparation agent's Stopped
		/// event is watched.
		/// </summary>
		private void SetPreparationAgent(IFileBulkOperationPreparationAgent value)
		{
			if (this.agent2 == value)
			{
				return;
			}
			if (this.agent2 != null)
			{
				this.agent2.Stopped -= OnPreparationAgentStopped;
			}
			this.agent2 = value;
			if (this.agent2 != null)
			{
				this.agent2.Stopped += OnPreparationAgentStopped;
			}
		}

		private void OnPreparationAgentStopped(object sender, FileBulkOperationPreparationStopEventArgs e)
		{
			// A stop without an error needs no handling here, because the controller's next phase
			// event moves the window on.
			if (e.ErrorException != null)
			{
				CancelAndWait();
				base.Dispatcher.Invoke(delegate
				{
					ApplyDiagnosticsState(e);
				});
			}
		}

		public IFileBulkOperationAgent GetOperationAgent()
		{
			return agent;
		}

		public void AttachOperationAgent(IFileBulkOperationAgent value)
		{
			// A controller supplies its own operation agent through ApplyOperationPhaseUIChanges,
			// so attaching one directly is allowed only without a controller.
			if (controller != null)
			{
				throw new InvalidOperationException(ResourceStrings.GetString(1711085430));
			}
			SetAgentInternal(value);
		}

		private void SetAgentInternal(IFileBulkOperationAgent value)
		{
			if (agent == value)
			{
				return;
			}
			// Clears everything taken from the previous agent before its handlers are removed.
			// UpdateProgress then sets the primary text again from the new agent.
			if (agent != null)
			{
				provider = null;
				targetProvider = null;
				base.Title = null;
				primaryText.Text = null;
				agent.ProgressChanged -= OnAgentProgressChanged;
				agent.ErrorOccured -= OnFileBulkOperationErrorOccurred;
				agent.Stopped -= OnAgentStopped;
				agent.FileAlreadyExists -= OnAgentFileAlreadyExists;
			}
			agent = value;
			if (agent != null)
			{
				provider = providerService.GetProvider(agent.Parameters.SourceProject, agent.Parameters.SourceServiceName);
				// During preparation the target row is Collapsed and takes no space. Otherwise it
				// is Hidden and keeps its space, so showing it later does not shift the layout.
				if (this.controller != null && this.controller.Phase == FileBulkOperationControllerPhases.Preparation)
				{
					targetLabel.Visibility = Visibility.Collapsed;
				}
				else
				{
					targetLabel.Visibility = Visibility.Hidden;
				}
				targetPath.Visibility = Visibility.Hidden;
				if (agent.Parameters.OperationType != FileBulkOperationType.Delete)
				{
					targetProvider = providerService.GetProvider(agent.Parameters.TargetProject, agent.Parameters.TargetServiceName);
				}
				else
				{
					targetProvider = null;
				}
				// An annotation under this resource key overrides the default title.
				// UpdateProgress reads the same key again when it rebuilds the title.
				string valueOrDefault = agent.Parameters.Annotations.GetValueOrDefault<string>(ResourceStrings.GetString(1711085366));
				if (valueOrDefault != null)
				{
					base.Title = valueOrDefault;
				}
				else
				{
					base.Title = module.GetTitle(agent.Parameters.OperationType);
				}
				agent.ProgressChanged += OnAgentProgressChanged;
				agent.ErrorOccured += OnFileBulkOperationErrorOccurred;
				agent.FileAlreadyExists += OnAgentFileAlreadyExists;
				// With a controller, the end of the run is reported through the controller's
				// Stopped event, so the agent's Stopped is not subscribed.
				if (this.controller == null)
				{
					agent.Stopped += OnAgentStopped;
				}
			}
		}

		private void OnAgentFileAlreadyExists(object sender, FileBulkOperationFileAlreadyExistsEventArgs e)
		{
			// Both nodes are loaded with path, size and modification time before cancelling, so
			// the conflict UI has details for each side.
			IFileSystemNode source = provider.GetNodeByID(e.Operation.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc);
			IFileSystemNode target = targetProvider.GetNodeByID(e.Operation.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc);
			CancelAndWait();
			base.Dispatcher.Invoke(delegate
			{
				ApplyFileAlreadyExistsUIChanges(e, source, target);
			});
		}

		private void OnFileBulkOperationErrorOccurred(object sender, FileBulkOperationErrorEventArgs e)
		{
			IFileSystemNode source = null;
			IFileSystemNode target = null;
			// Fatal errors skip node lookup and pass null source and target to the error UI.
			if (!e.IsFatal)
			{
				if (e.Operation.Mode != FileOperationMode.Single)
				{
					// Multi-mode operations take their source from the first sub-operation, so
					// they need at least one entry in Operations. The provider is looked up per
					// location, not taken from the cached one.
					if (e.Operation.Operations[0].SourceLocation != null)
					{
						FileOperationLocation sourceLocation = e.Operation.Operations[0].SourceLocation;
						IFileSystemProvider provider = providerService.GetProvider(sourceLocation.Project, sourceLocation.ServiceName);
						source = provider.GetNodeByID(e.Operation.Operations[0].SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
					}
				}
				else if (e.Operation.SourceLocation != null)
				{
					FileOperationLocation sourceLocation2 = e.Operation.SourceLocation;
					IFileSystemProvider provider2 = providerService.GetProvider(sourceLocation2.Project, sourceLocation2.ServiceName);
					source = provider2.GetNodeByID(e.Operation.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
				}
				if (e.Operation.OperationType != FileOperationType.Delete && e.Operation.TargetLocation != null)
				{
					target = targetProvider.GetNodeByID(e.Operation.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
				}
			}
			// The error UI is shown only after the operation has been cancelled and waited on.
			CancelAndWait();
			base.Dispatcher.Invoke(delegate
			{
				ApplyExceptionUIChanges(e, source, target);
			});
		}

		private void FlashWindowIfNeed()
		{
			// Flashes the application's main window, not this one, and only where the platform
			// supports it.
			if (FlashWindowService.IsPlatformSupported)
			{
				new FlashWindowService(Application.Current.MainWindow).StartFlashing();
			}
		}

		private void OnAgentProgressChanged(object sender, FileBulkOperationProgressChangeEventArgs e)
		{
			// Stores the snapshot and schedules a redraw. A burst of events leads to frame-limited
			// UI updates that each read the newest snapshot.
			progressChangeEventArgs = e;
			shellService.FrameLimitedBeginInvoke(new Action(OnProgressUpdatedFrameLimitedAction), progressUpdatedFrameLimitedActionState);
		}

		private void UpdateProgress()
		{
			if (processCanceledByUser)
			{
				return;
			}
			// A local copy, so one redraw works on a single snapshot even if a new event replaces
			// the field meanwhile.
			FileBulkOperationProgressChangeEventArgs progressChangeEventArgs = this.progressChangeEventArgs;
			if (progressChangeEventArgs == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(primaryText.Text))
			{
				primaryText.Text = module.GetShortName(agent.Parameters.OperationType);
			}
			if (progressChangeEventArgs.CurrentOperation != null)
			{
				// Custom operations show only a generic status line. The icons are reduced to zero
				// width and margin, and the paths are hidden.
				if (progressChangeEventArgs.CurrentOperation.OperationType == FileOperationType.Custom)
				{
					primaryText.Visibility = Visibility.Collapsed;
					if (targetLabel.Visibility != Visibility.Collapsed)
					{
						targetLabel.Visibility = Visibility.Collapsed;
						targetPath.Visibility = Visibility.Hidden;
					}
					sourceIcon.Width = (targetIcon.Width = 0.0);
					sourceIcon.Margin = (targetIcon.Margin = default(Thickness));
					sourcePath.Visibility = Visibility.Hidden;
					statusText.Text = ResourceStrings.GetString(1711085532);
					statusText.Visibility = Visibility.Visible;
				}
				else if (progressChangeEventArgs.CurrentOperation.Mode == FileOperationMode.Single)
				{
					primaryText.Visibility = Visibility.Visible;
					// Single operations show 16-pixel icons with a 5-pixel right margin. The other
					// layouts set width and margin to zero instead.
					sourceIcon.Width = (targetIcon.Width = (sourceIcon.Height = (targetIcon.Height = 16.0)));
					sourceIcon.Margin = (targetIcon.Margin = new Thickness(0.0, 0.0, 5.0, 0.0));
					IFileSystemNode nodeByID = provider.GetNodeByID(progressChangeEventArgs.CurrentOperation.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
					if (nodeByID != null)
					{
						string text = nodeByID.Path;
						// When the annotation names a base node that resolves, the source path is
						// shown relative to that node's path.
						string valueOrDefault = agent.Parameters.Annotations.GetValueOrDefault<string>(ResourceStrings.GetString(1711084012));
						if (!string.IsNullOrEmpty(valueOrDefault))
						{
							IFileSystemNode nodeByID2 = provider.GetNodeByID(valueOrDefault, FileSystemNodeProperties.Path);
							if (nodeByID2 != null)
							{
								text = provider.GetRelativePathFromAbsolutePath(nodeByID2.Path, text);
							}
						}
						statusText.Visibility = Visibility.Hidden;
						sourcePath.Text = text;
						sourcePath.Visibility = Visibility.Visible;
					}
					sourceIcon.Source = ImageUtilities.GetImageSource(fileSystemUISupportService.GetProvider(progressChangeEventArgs.CurrentOperation.SourceLocation.Project).FileSystemImage);
				}
				else
				{
					// Multiple and MultipleParallel operations show a summary line built from the
					// lowercased title instead of per-file paths.
					primaryText.Visibility = Visibility.Collapsed;
					targetLabel.Visibility = Visibility.Collapsed;
					targetPath.Visibility = Visibility.Collapsed;
					sourceIcon.Width = (targetIcon.Width = 0.0);
					sourceIcon.Margin = (targetIcon.Margin = default(Thickness));
					sourcePath.Visibility = Visibility.Collapsed;
					string text2 = module.GetTitle(agent.Parameters.OperationType).ToLower();
					if (progressChangeEventArgs.CurrentOperation.Mode == FileOperationMode.Multiple)
					{
						statusText.Text = string.Format(ResourceStrings.GetString(1711085562), text2);
					}
					else if (progressChangeEventArgs.CurrentOperation.Mode == FileOperationMode.MultipleParallel)
					{
						statusText.Text = string.Format(ResourceStrings.GetString(1711085458), text2);
					}
					statusText.Visibility = Visibility.Visible;
				}
				// The target row appears only for a single operation that is not a delete and has
				// a target location.
				if (progressChangeEventArgs.CurrentOperation.Mode == FileOperationMode.Single && agent.Parameters.OperationType != FileBulkOperationType.Delete && progressChangeEventArgs.CurrentOperation.TargetLocation != null)
				{
					targetLabel.Visibility = Visibility.Visible;
					targetPath.Visibility = Visibility.Visible;
					IFileSystemNode nodeByID = targetProvider.GetNodeByID(progressChangeEventArgs.CurrentOperation.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path);
					if (nodeByID != null)
					{
						targetPath.Text = nodeByID.Path;
					}
					targetIcon.Source = ImageUtilities.GetImageSource(fileSystemUISupportService.GetProvider(progressChangeEventArgs.CurrentOperation.TargetLocation.Project).FileSystemImage);
				}
			}
			if (TaskbarManager.IsPlatformSupported)
			{
				// The taskbar gets the percentage clamped to 0–100, so -5 shows as 0 and 130 as
				// 100.
				int num = progressChangeEventArgs.TotalCompletionPercentage;
				if (num < 0)
				{
					num = 0;
				}
				if (num > 100)
				{
					num = 100;
				}
				TaskbarManager.Instance.SetProgressValue(num, 100, this);
			}
			if (progressChangeEventArgs.IsTotalFilesSizeCalculated)
			{
				Lazy<string> operationVerb = new Lazy<string>(GetOperationVerbPastTense);
				// File counts are shown instead of bytes when there is no current operation, the
				// operation is not single, or it is a delete.
				if (progressChangeEventArgs.CurrentOperation == null || progressChangeEventArgs.CurrentOperation.Mode != FileOperationMode.Single || agent.Parameters.OperationType == FileBulkOperationType.Delete)
				{
					detailsText.Text = string.Format(ResourceStrings.GetString(1711084633), progressChangeEventArgs.ProcessedFilesCount, progressChangeEventArgs.TotalFilesCount, operationVerb.Value);
				}
				else
				{
					System.TimeSpan timeRemaining = progressChangeEventArgs.TimeRemaining;
					// A positive remaining time under one second is rounded up, so 300 ms is shown
					// as 1 s. Zero and negative values pass through unchanged.
					if (timeRemaining.TotalMilliseconds < 1000.0 && timeRemaining.TotalMilliseconds > 0.0)
					{
						timeRemaining = System.TimeSpan.FromSeconds(1.0);
					}
					// With no byte total the line falls back to file counts, and it adds time
					// remaining only when a speed is known.
					if (progressChangeEventArgs.TotalBytes == 0L)
					{
						if (progressChangeEventArgs.ProcessedFilesCount > 0)
						{
							totalProgressUpdated = true;
						}
						if (progressChangeEventArgs.TotalSpeed.HasValue)
						{
							totalProgressUpdated = true;
							detailsText.Text = string.Format(ResourceStrings.GetString(1711084652), progressChangeEventArgs.ProcessedFilesCount, progressChangeEventArgs.TotalFilesCount, operationVerb.Value, dataFormattingService.GetTimeRemainingString(timeRemaining));
						}
						else
						{
							detailsText.Text = string.Format(ResourceStrings.GetString(1711084633), progressChangeEventArgs.ProcessedFilesCount, progressChangeEventArgs.TotalFilesCount, operationVerb.Value);
						}
					}
					else
					{
						double? totalSpeed = progressChangeEventArgs.TotalSpeed;
						// Speed and time are shown when the speed is positive, or once progress
						// has been seen. A speed of zero in mid-run then keeps the full line
						// instead of going back to the shorter one.
						if (totalSpeed.HasValue && (totalSpeed.Value > 0.0 || totalProgressUpdated))
						{
							totalProgressUpdated = true;
							detailsText.Text = string.Format(ResourceStrings.GetString(1711084547), dataFormattingService.GetDataSizeString(progressChangeEventArgs.BytesProcessed), dataFormattingService.GetDataSizeString(progressChangeEventArgs.TotalBytes), operationVerb.Value, dataFormattingService.GetDataTransferSpeedString(totalSpeed.Value), dataFormattingService.GetTimeRemainingString(timeRemaining));
						}
						else
						{
							if (progressChangeEventArgs.BytesProcessed > 0)
							{
								totalProgressUpdated = true;
							}
							detailsText.Text = string.Format(ResourceStrings.GetString(1711084633), dataFormattingService.GetDataSizeString(progressChangeEventArgs.BytesProcessed), dataFormattingService.GetDataSizeString(progressChangeEventArgs.TotalBytes), operationVerb.Value);
						}
					}
				}
			}
			else
			{
				// Until the total size has been calculated, the details show a fixed text.
				detailsText.Text = ResourceStrings.GetString(1711084594);
			}
			// Any positive percentage or processed count latches determinate mode. After that the
			// bar follows the percentage through the smoother.
			if (progressChangeEventArgs.TotalCompletionPercentage > 0 || progressChangeEventArgs.ProcessedFilesCount > 0)
			{
				totalProgressUpdated = true;
			}
			if (totalProgressUpdated)
			{
				if (progressBar.IsIndeterminate)
				{
					progressBar.IsIndeterminate = false;
				}
				ProgressBarSmoother.SetSmoothValue(progressBar, progressChangeEventArgs.TotalCompletionPercentage);
			}
			string text3 = agent.Parameters.Annotations.GetValueOrDefault<string>(ResourceStrings.GetString(1711085366));
			if (text3 == null)
			{
				text3 = module.GetTitle(agent.Parameters.OperationType);
			}
			// A percentage outside 0–100 leaves the title as the bare name. Otherwise it is
			// formatted together with the percentage.
			if (progressChangeEventArgs.TotalCompletionPercentage > 100 || progressChangeEventArgs.TotalCompletionPercentage < 0)
			{
				base.Title = text3;
			}
			else
			{
				base.Title = string.Format(ResourceStrings.GetString(1711084776), text3, progressChangeEventArgs.TotalCompletionPercentage);
			}
		}

		private void OnAgentStopped(object sender, FileBulkOperationStopEventArgs e)
		{
			RequestStop();
			// Subscribed only when there is no controller. The reason is stored on the dispatcher
			// before completing, so OnClosing sees it.
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				stopReason = e.Reason;
				CompleteWithResult(default(bool?));
			});
		}

		private void Cancel()
		{
			// When the base reports a busy state, the window closes directly instead of
			// cancelling.
			if (GetBusyState())
			{
				Close();
				return;
			}
			// The window stays open after this. The stop event that follows the cancel records a
			// reason and completes the window.
			processCanceledByUser = true;
			detailsText.Text = ResourceStrings.GetString(1711084792);
			if (controller != null)
			{
				controller.Cancel();
				return;
			}
			agent.Cancel();
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			Cancel();
		}

		private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
		{
			base.WindowState = WindowState.Minimized;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// A window that never loaded closes with no staging.
			if (!base.IsLoaded)
			{
				base.OnClosing(e);
				return;
			}
			if (closeAttempts == 0)
			{
				// First pass with no stop reason: the close is turned into a cancel and vetoed.
				// The stop event that comes later records a reason for the next close.
				if (!fileBulkOperationControllerStopReason.HasValue && !stopReason.HasValue)
				{
					Cancel();
					e.Cancel = true;
					base.OnClosing(e);
					return;
				}
				// Forces determinate mode and pushes the last known percentage, so the bar ends at
				// its final value before the window closes.
				totalProgressUpdated = true;
				if (progressBar.IsIndeterminate)
				{
					progressBar.IsIndeterminate = false;
				}
				FileBulkOperationProgressChangeEventArgs fileBulkOperationProgressChangeEventArgs = progressChangeEventArgs;
				if (fileBulkOperationProgressChangeEventArgs != null)
				{
					ProgressBarSmoother.SetSmoothValue(progressBar, fileBulkOperationProgressChangeEventArgs.TotalCompletionPercentage);
				}
				bool needToWaitFinalProgressAnimation = ProgressBarSmoother.FinalizeSmoothProgress(progressBar);
				// Queues an empty item at Render priority before the close continues.
				base.Dispatcher.BeginInvoke((Action)delegate
				{
				}, DispatcherPriority.Render);
				closeAttempts++;
				e.Cancel = true;
				base.OnClosing(e);
				// While the application is active, activates the first other window in Z order, or
				// else the owner, provided it is loaded and not minimized.
				if (Win32Utilities.IsActive(Application.Current))
				{
					Window window = Window.GetWindow(this);
					Window window2 = Win32Utilities.WindowsZOrder(Enumerable.Cast<Window>((IEnumerable)Application.Current.Windows)).Where((Window w) => w != window)
						.FirstOrDefault();
					if (window2 == null)
					{
						window2 = base.Owner;
					}
					if (window2 != null && window2.IsLoaded && window2.WindowState != WindowState.Minimized)
					{
						window2.Activate();
					}
				}
				if (needToWaitFinalProgressAnimation)
				{
					// A one-shot 50 ms timer, stopped in its own tick so Close runs once after the
					// final progress animation.
					DispatcherTimer closeTimer = new DispatcherTimer();
					closeTimer.Interval = System.TimeSpan.FromMilliseconds(50.0);
					closeTimer.Tick += delegate
					{
						closeTimer.Stop();
						Close();
					};
					closeTimer.Start();
				}
				else
				{
					base.Dispatcher.BeginInvoke((Action)delegate
					{
						Close();
					});
				}
			}
			else if (closeAttempts == 1)
			{
				// Second pass: hides the window, vetoes this close, and posts one more Close,
				// which reaches the final branch.
				base.Visibility = Visibility.Hidden;
				base.Dispatcher.BeginInvoke((Action)delegate
				{
				}, DispatcherPriority.Render);
				closeAttempts++;
				e.Cancel = true;
				base.OnClosing(e);
				base.Dispatcher.BeginInvoke((Action)delegate
				{
					Close();
				});
			}
			else
			{
				base.OnClosing(e);
			}
		}

		private void OnCancelExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Cancel();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		private void ApplyPreparationPhaseUIChanges()
		{
			// Replaces the per-file layout with a generic status line. The icons are reduced to
			// zero width and margin, and the paths are collapsed.
			primaryText.Visibility = Visibility.Collapsed;
			sourceIcon.Width = (targetIcon.Width = 0.0);
			sourceIcon.Margin = (targetIcon.Margin = default(Thickness));
			sourcePath.Visibility = Visibility.Collapsed;
			statusText.Text = ResourceStrings.GetString(1711084920);
			statusText.Visibility = Visibility.Visible;
			targetLabel.Visibility = Visibility.Collapsed;
			// A 500 ms timer whose tick passes the timer itself to OnPreparationTimerTick.
			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = System.TimeSpan.FromMilliseconds(500.0);
			timer.Tick += delegate
			{
				OnPreparationTimerTick(timer);
			};
			timer.Start();
			SetPreparationAgent(controller.GetPreparationAgent());
		}

		private void ApplyOperationPhaseUIChanges()
		{
			// Binding the operation agent resets the providers, title and handlers through
			// SetAgentInternal.
			SetAgentInternal(controller.GetOperationAgent());
		}

		private void UpdateTitle()
		{
			// Only the preparation phase sets the title here, and only once the preparation agent
			// knows its operation type. Otherwise SetAgentInternal and UpdateProgress set it.
			if (controller.Phase == FileBulkOperationControllerPhases.Preparation && agent2 != null)
			{
				if (agent2.OperationType.HasValue)
				{
					base.Dispatcher.Invoke(delegate
					{
						Title = module.GetTitle(agent2.OperationType.Value);
					});
				}
			}
		}

		private void OnProgressUpdatedFrameLimitedAction()
		{
			UpdateProgress();
		}

		private string GetOperationVerbPastTense()
		{
			// Sync uses a fixed resource string. Every other type uses the module's description
			// for that operation type.
			if (agent.Parameters.OperationType == FileBulkOperationType.Sync)
			{
				return ResourceStrings.GetString(1711084805);
			}
			return module.GetDescription(agent.Parameters.OperationType);
		}
	}
}
