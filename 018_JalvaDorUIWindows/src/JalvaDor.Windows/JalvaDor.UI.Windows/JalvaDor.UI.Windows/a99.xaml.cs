/*
 * Three modal WPF dialogs and one user control, for file conflicts, queue creation and file
 * operation errors. Each dialog takes its context object from the caller through a setter before
 * it is shown, and the [Import] services must be filled before the view is populated. Both file
 * dialogs build their text only on the first ContentRendered, because path fitting needs the
 * laid-out control widths. They report the user's choice by calling SetResolution on the model and
 * then closing. The queue dialog instead writes the trimmed name into its parameters and sets
 * DialogResult.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using App.Shell;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Queues.UI.Operations;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.UI.Windows.Presentation.Validation;
using JalvaDor.Windows.Contracts.UI.Text;
using Gapotchenko.FX;

namespace Dialogs
{

    #region FileAlreadyExistsDialog

    internal sealed partial class FileAlreadyExistsDialog : Window
    {
        /// <summary>
        /// Set by the caller through SetConflictModel before the window renders. PopulateView and
        /// every button handler dereference it without a null check, and the handlers write the
        /// chosen resolution back into it, which is how the caller gets the answer.
        /// </summary>
        private FileOperationState conflictModel;

        [Import]
        private IPathFormattingService pathFormattingService;

        /// <summary>
        /// Lazy, so the provider service is resolved only when the model carries a non-empty active
        /// parent node annotation.
        /// </summary>
        [Import]
        private Lazy<IFileSystemProviderService> fileSystemProviderService;

        /// <summary>
        /// Makes sure PopulateView runs on the first ContentRendered only.
        /// </summary>
        private bool contentRendered;

        public FileAlreadyExistsDialog()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        public FileOperationState ConflictModel()
        {
            return conflictModel;
        }

        public void SetConflictModel(FileOperationState model)
        {
            // Reference comparison, so passing the same model again does nothing. Setting a model
            // redraws nothing; the view reads it only at first render.
            if(conflictModel == model)
            {
                return;
            }

            conflictModel = model;
        }

        private void PopulateView()
        {
            // The primary node is the item being copied or moved and the secondary node is the
            // existing item it collides with.
            var source = conflictModel.GetPrimaryNode();
            var target = conflictModel.GetSecondaryNode();

            // Starts as the source's full path and is replaced by a path relative to the active
            // parent node only when that node can be found.
            string targetParentPath = source.Path;
            // When the annotation is missing or empty, the lookup is skipped and the absolute path
            // is shown.
            string activeParentNodeID = conflictModel.GetAnnotations().GetValueOrDefault<string>(ResourceStrings.GetString(1711084012));

            if(!string.IsNullOrEmpty(activeParentNodeID))
            {
                // The provider is chosen by the project and service name of the operation's source
                // location.
                var activeFileSystemProvider = fileSystemProviderService.Value.GetProvider(conflictModel.GetOperationParameters().SourceLocation.Project,
                    conflictModel.GetOperationParameters().SourceLocation.ServiceName);
                var activeParentNode = activeFileSystemProvider.GetNodeByID(activeParentNodeID,
                    FileSystemNodeProperties.Path);
                // An ID that no longer resolves leaves the absolute path in place.
                if(activeParentNode != null)
                {
                    targetParentPath = activeFileSystemProvider.GetRelativePathFromAbsolutePath(activeParentNode.Path,
                        targetParentPath);
                }
            }

            // FitPathString is given the control's ActualWidth, which is only meaningful after
            // layout, so this must run from OnContentRendered rather than from the constructor or
            // the setter.
            SourcePathText.Text = pathFormattingService.FitPathString(SourcePathText, SourcePathText.ActualWidth, targetParentPath);

            TargetPathText.Text = pathFormattingService.FitPathString(TargetPathText, TargetPathText.ActualWidth, target.Path);

            DateTime? sourceLastModificationTimeUtc = source.LastModificationTimeUtc;
            // The null-conditional keeps an unknown time as null instead of converting DateTime
            // default; a known UTC time is shifted to local time.
            sourceLastModificationTimeUtc = sourceLastModificationTimeUtc?.ToLocalTime();

            DateTime? targetLastModificationTimeUtc = target.LastModificationTimeUtc;
            targetLastModificationTimeUtc = targetLastModificationTimeUtc?.ToLocalTime();

            // A missing size is shown as 0. The same format is used for both sides so the two info
            // lines line up for comparison.
            SourceInfoText.Text = string.Format(ResourceStrings.GetString(1711085076),
                source.Size.GetValueOrDefault().ToString(ResourceStrings.GetString(1711085093)),
                sourceLastModificationTimeUtc);

            TargetInfoText.Text = string.Format(ResourceStrings.GetString(1711085076),
                target.Size.GetValueOrDefault().ToString(ResourceStrings.GetString(1711085093)),
                targetLastModificationTimeUtc);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            if(contentRendered)
            {
                return;
            }

            contentRendered = true;

            //Now that the context information has been provided (ConflictModel) populate the UI
            PopulateView();
        }

        private void OnOverwriteClick(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set, so the caller must read the resolution from the model after
            // the window closes.
            conflictModel.SetResolution(FileBulkOperationFileAlreadyExistsResolution.Overwrite);

            WindowUtilities.CloseGracefully(this);
        }

        private void OnOverwriteAllClick(object sender, RoutedEventArgs e)
        {
            conflictModel.SetResolution(FileBulkOperationFileAlreadyExistsResolution.OverwriteAll);

            WindowUtilities.CloseGracefully(this);
        }

        private void OnSkipClick(object sender, RoutedEventArgs e)
        {
            conflictModel.SetResolution(FileBulkOperationFileAlreadyExistsResolution.Skip);

            WindowUtilities.CloseGracefully(this);
        }

        private void OnSkipAllClick(object sender, RoutedEventArgs e)
        {
            conflictModel.SetResolution(FileBulkOperationFileAlreadyExistsResolution.SkipAll);

            WindowUtilities.CloseGracefully(this);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            conflictModel.SetResolution(FileBulkOperationFileAlreadyExistsResolution.Cancel);

            WindowUtilities.CloseGracefully(this);
        }

        /// <summary>
        /// Closing by command sets no resolution, so the model keeps whatever resolution it already
        /// held.
        /// </summary>
        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WindowUtilities.CloseGracefully(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the first focusable element in tab order, so the dialog can
            // be answered from the keyboard at once.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }

    #endregion

    #region FileSummaryControl

    internal sealed partial class FileSummaryControl : UserControl
    {
        public FileSummaryControl()
        {
            InitializeComponent();
        }
    }

    #endregion

    #region CreateQueueDialog

    internal sealed partial class CreateQueueDialog : Window
    {
        /// <summary>
        /// Supplied by the caller. Its Project selects the providers, and NewQueueName receives the
        /// result when OK is pressed.
        /// </summary>
        private CreateQueueUIParameters parameters;

        [Import]
        private Lazy<IQueuesContextInfoProviderService> queuesContextInfoProviderService;

        /// <summary>
        /// Created on the first validation from parameters.Project and reused after that.
        /// </summary>
        private IQueuesContextInfoProvider queuesContextInfoProvider;

        [Import]
        private Lazy<IQueuesProviderService> queuesProviderService;

        private IQueuesProvider queuesProvider;

        /// <summary>
        /// Stays false until the user types, so an empty name disables OK without showing a
        /// validation error.
        /// </summary>
        private bool nameEdited;

        public CreateQueueDialog()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        public CreateQueueUIParameters Parameters()
        {
            return parameters;
        }

        public void SetParameters(CreateQueueUIParameters value)
        {
            if(parameters == value)
            {
                return;
            }

            if(parameters != null)
            {
                QueueNameBox.Text = null;
                DescriptionText.Text = null;
            }

            // Reset so a newly assigned set of parameters starts in the quiet, untouched state.
            nameEdited = false;

            parameters = value;


            QueueNameBox.Text = string.Empty;
            Title = ResourceStrings.GetString(1711092661);
            DescriptionText.Text = ResourceStrings.GetString(1711091782);


            // With an empty box and nameEdited false, ValidateName returns false before touching
            // any provider, so OK starts disabled.
            UpdateOkButton();
        }

        private IQueuesContextInfoProvider GetContextInfoProvider()
        {
            if(queuesContextInfoProvider == null)
            {
                queuesContextInfoProvider = queuesContextInfoProviderService.Value.GetProvider(parameters.Project);
            }

            return queuesContextInfoProvider;
        }

        private IQueuesProvider GetQueuesProvider()
        {
            if(queuesProvider == null)
            {
                queuesProvider = queuesProviderService.Value.GetProvider(parameters.Project);
            }

            return queuesProvider;
        }


        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return this value.
            DialogResult = false;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Validation runs again here because the button could be invoked while the name is
            // invalid. On failure the error is already marked and the button is disabled.
            if(!ValidateName())
            {
                UpdateOkButton();
                return;
            }

            // The name is trimmed the same way ValidateName trimmed it, so the stored name is
            // exactly the one that passed.
            string sanitizedName = QueueNameBox.Text.Trim();
            parameters.NewQueueName = sanitizedName;

            DialogResult = true;
        }

        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }


        private void UpdateOkButton()
        {
            OkButton.IsEnabled = ValidateName();
        }

        private bool ValidateName()
        {
            // For example, "  orders " becomes "orders", and a box holding only spaces becomes
            // empty.
            string sanitizedName = QueueNameBox.Text.Trim();
            // An empty name counts as a silent failure only before any edit. If the user types "a"
            // and deletes it, nameEdited is true and the empty string goes to the provider, whose
            // message is then shown.
            if(string.IsNullOrEmpty(sanitizedName) && !nameEdited)
            {
                return false;
            }

            var nameValidationParameters = new QueuesNameValidationParameters
            {
                ValueToValidate = sanitizedName,
            };

            // A null result means the name is valid; any other value is the error text attached to
            // the box.
            var nameErrorMessage = GetContextInfoProvider().ValidateQueueName(nameValidationParameters);
            if(nameErrorMessage != null)
            {
                // The box is marked invalid with the message, and false keeps OK disabled.
                ManualValidation.MarkInvalid(QueueNameBox, nameErrorMessage);
                return false;
            }

            ManualValidation.ClearValidation(QueueNameBox);

            return true;
        }

        private void OnQueueNameTextChanged(object sender, TextChangedEventArgs e)
        {
            nameEdited = true;

            UpdateOkButton();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }

    #endregion

    #region FileOperationErrorDialog

    internal sealed partial class FileOperationErrorDialog : Window
    {
        /// <summary>
        /// Ensures the view is populated and the delay timer started only on the first
        /// ContentRendered.
        /// </summary>
        private bool contentRendered;
        /// <summary>
        /// Waits 10 seconds after the first render before the visible countdown begins.
        /// </summary>
        private DispatcherTimer delayTimer;
        /// <summary>
        /// Ticks once a second to update the countdown button and finally to continue
        /// automatically.
        /// </summary>
        private DispatcherTimer countdownTimer;
        private FileErrorModel errorModel;

        [Import]
        private BulkOperationLabels bulkOperationLabels;

        [Import]
        private IFileSystemContextInfoProviderService fileSystemContextInfoProviderService;

        [Import]
        private IFileSystemProviderService fileSystemProviderService;

        [Import]
        private IPathFormattingService pathFormattingService;

        /// <summary>
        /// Traced: the delay ends at about 10 s. Ticks at 11 s through 20 s show 10 down to 1, and
        /// the tick at 21 s sees 0 and calls Continue. Ticks while the window is hidden change
        /// nothing, so the countdown pauses.
        /// </summary>
        private int countdown = 10;

        public FileOperationErrorDialog()
        {
            InitializeComponent();

            Loaded += OnLoaded;

            delayTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(10),
            };
            delayTimer.Tick += OnDelayTimerTick;

            countdownTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            countdownTimer.Tick += OnCountdownTimerTick;
        }

        /// <summary>
        /// Every manual choice stops both timers so a late tick cannot call Continue and overwrite
        /// the resolution.
        /// </summary>
        private void StopTimers()
        {
            delayTimer.Stop();
            countdownTimer.Stop();
        }

        private void OnDelayTimerTick(object sender, EventArgs e)
        {
            // While the window is hidden, the delay timer keeps running and checks again every 10
            // seconds.
            if(IsVisible)
            {
                delayTimer.Stop();
                countdownTimer.Start();
            }
        }

        private void OnCountdownTimerTick(object sender, EventArgs e)
        {
            if(IsVisible)
            {
                if(countdown == 0)
                {
                    countdownTimer.Stop();
                    Continue();
                }
                else
                {
                    CountdownButton.Width = 120;
                    // The post-decrement shows the current value and then lowers it, so the button
                    // reads 10 first and 1 last.
                    CountdownButton.Content = string.Format(ResourceStrings.GetString(1711083810), countdown--);
                }
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            if(contentRendered)
            {
                return;
            }

            contentRendered = true;

            PopulateView();
            // The delay starts only after the first render, so time spent before the window
            // appears does not count.
            delayTimer.Start();
        }

        public FileErrorModel ErrorModel()
        {
            return errorModel;
        }

        public void SetErrorModel(FileErrorModel model)
        {
            if(errorModel == model)
            {
                return;
            }

            errorModel = model;
        }

        private void PopulateView()
        {
            //Retrieve source node ID and target from operation parameters
            IFileSystemNode sourceNode = null;
            IFileSystemNode targetNode;

            // A delete has only one path. The node is looked up by the source location's ID, the
            // message is built from that node's term, and the second path row is hidden.
            if(errorModel.GetOperationParameters().OperationType == FileOperationType.Delete)
            {

                var fileSystemProvider = fileSystemProviderService.GetProvider(errorModel.GetOperationParameters().SourceLocation.Project,
                    errorModel.GetOperationParameters().SourceLocation.ServiceName);

                var fileSystemContextInfo = fileSystemContextInfoProviderService.GetProvider(errorModel.GetOperationParameters().SourceLocation.Project,
                    errorModel.GetOperationParameters().SourceLocation.ServiceName);

                // This can return null, and the null check below then leaves the path text unset.
                targetNode = fileSystemProvider.GetNodeByID(errorModel.GetOperationParameters().SourceLocation.FileSystemNodeID,
                    FileSystemNodeProperties.Path);

                OperationText.Text = fileSystemContextInfo.GetFileSystemNodeTerm(errorModel.GetOperationParameters().SourceLocation.FileSystemNodeID,
                    TermCompositionFlags.None) + ResourceStrings.GetString(1711083978);

                SecondaryLabel.Visibility = Visibility.Collapsed;
                SecondaryPathText.Visibility = Visibility.Collapsed;
            }
            else
            {
                // For other operations the target comes from the model. Only operations other than
                // CreateDirectory also have a source, which shows the second path row.
                targetNode = errorModel.GetTargetNode();


                if(errorModel.GetOperationParameters().OperationType != FileOperationType.CreateDirectory)
                {
                    sourceNode = errorModel.GetSourceNode();

                    OperationText.Text = ResourceStrings.GetString(1711083970);

                    SecondaryLabel.Visibility = Visibility.Visible;
                    SecondaryPathText.Visibility = Visibility.Visible;
                }
                else
                {
                    OperationText.Text = ResourceStrings.GetString(1711083984);

                    SecondaryLabel.Visibility = Visibility.Collapsed;
                    SecondaryPathText.Visibility = Visibility.Collapsed;
                }
            }

            if(targetNode != null)
            {
                string targetParentPath = targetNode.Path;
                // For deletes the absolute path is always shown. Other operations use a path
                // relative to the active parent node when the annotation names one that still
                // resolves.
                if(errorModel.GetOperationParameters().OperationType != FileOperationType.Delete)
                {
                    string activeParentNodeID = ErrorModel().GetAnnotations().GetValueOrDefault<string>(ResourceStrings.GetString(1711084012));
                    if(!string.IsNullOrEmpty(activeParentNodeID))
                    {
                        var activeFileSystemProvider = fileSystemProviderService.GetProvider(errorModel.GetOperationParameters().SourceLocation.Project,
                            errorModel.GetOperationParameters().SourceLocation.ServiceName);
                        var activeParentNode = activeFileSystemProvider.GetNodeByID(activeParentNodeID,
                            FileSystemNodeProperties.Path);
                        if(activeParentNode != null)
                        {
                            targetParentPath = activeFileSystemProvider.GetRelativePathFromAbsolutePath(
                                activeParentNode.Path, targetParentPath);
                        }
                    }
                }

                // As in the conflict dialog, fitting uses ActualWidth and so depends on running
                // after layout.
                PathText.Text = pathFormattingService.FitPathString(PathText, PathText.ActualWidth, targetParentPath);
            }

            if(sourceNode != null)
            {
                SecondaryPathText.Text = pathFormattingService.FitPathString(SecondaryPathText, SecondaryPathText.ActualWidth, sourceNode.Path);
            }

            MessageText.Text = errorModel.GetErrorMessage();

            // The title wraps the label of the bulk operation type reported by the model.
            Title = string.Format(ResourceStrings.GetString(1711083935),
                bulkOperationLabels.GetTitle(errorModel.GetBulkOperationType()));
        }


        private void Continue()
        {
            // Both countdown expiry and the countdown button choose SkipAll, so the bulk operation
            // goes on without asking again about later errors.
            errorModel.SetResolution(FileBulkOperationErrorResolution.SkipAll);
            WindowUtilities.CloseGracefully(this);
        }

        private void OnCountdownClick(object sender, RoutedEventArgs e)
        {
            StopTimers();
            Continue();
        }

        private void OnRetryClick(object sender, RoutedEventArgs e)
        {
            StopTimers();

            errorModel.SetResolution(FileBulkOperationErrorResolution.Retry);
            WindowUtilities.CloseGracefully(this);
        }

        private void OnIgnoreClick(object sender, RoutedEventArgs e)
        {
            StopTimers();

            errorModel.SetResolution(FileBulkOperationErrorResolution.Skip);
            WindowUtilities.CloseGracefully(this);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            StopTimers();

            errorModel.SetResolution(FileBulkOperationErrorResolution.Cancel);
            WindowUtilities.CloseGracefully(this);
        }

        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing stops the timers but sets no resolution, leaving the model's resolution
            // unchanged.
            StopTimers();

            WindowUtilities.CloseGracefully(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }

    #endregion
}
