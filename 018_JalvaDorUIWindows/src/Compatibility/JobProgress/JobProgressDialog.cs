/*
 * Shows progress for a file bulk operation in a WPF window, and closes it or reports errors as the
 * operation's controller and agents raise events. SetController attaches a controller, moves the
 * event subscriptions to it and applies the controller's current phase at once. When the
 * controller announces a phase, the matching preparation or operation agent is stored on the UI
 * thread, and each agent setter moves its own event subscription to the new agent. Agent errors
 * and the controller's stop request a stop and then close or complete the window on the
 * dispatcher. The abort/close button and command either close the window or cancel the controller.
 */
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.UI.Windows.Presentation.DataProcessing;
using JalvaDor.UI.Windows.Presentation.Windows;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dialogs
{
    /// <summary>
    /// Represents a dialog which shows a progress of a job.
    /// </summary>
    internal sealed partial class BulkOperationProgressWindow2 : ItemLimitedGridBase, IInitializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkOperationProgressWindow2"/> class.
        /// </summary>
        public BulkOperationProgressWindow2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF fills these [Import] fields when the window is composed, not in the constructor, so
        /// they are null until composition has run.
        /// </summary>
        [Import]
        IFileSystemContextInfoProviderService m_FileSystemContextInfoProviderService;

        [Import]
        IFileSystemProviderService m_FileSystemProviderService;

        [Import]
        IMessageBoxService m_MessageBoxService;

        /// <summary>
        /// Not imported; it is set only through SetController, and every controller handler in the
        /// class reads it.
        /// </summary>
        IFileBulkOperationController m_FileBulkOperationController;

        [Import]
        IShellService m_ShellService;

        /// <summary>
        /// Gets the file bulk operation controller.
        /// </summary>
        public IFileBulkOperationController GetController()
        {
            return m_FileBulkOperationController;
        }

        /// <summary>
        /// Sets the file bulk operation controller.
        /// </summary>
        public void SetController(IFileBulkOperationController value)
        {
            // Returning early for the same controller keeps the handlers from being subscribed
            // twice, which would make each event run them twice.
            if (m_FileBulkOperationController == value)
                return;

            // The old controller is detached first so that it no longer drives this window once it
            // has been replaced.
            if (m_FileBulkOperationController != null)
            {
                m_FileBulkOperationController.PhaseChanging -= HandleControllerPhaseChanging;
                m_FileBulkOperationController.PhaseChanged -= HandleControllerPhaseChanged;
                m_FileBulkOperationController.Stopped -= HandleControllerStopped;
            }

            m_FileBulkOperationController = value;

            if (m_FileBulkOperationController != null)
            {
                m_FileBulkOperationController.PhaseChanging += HandleControllerPhaseChanging;
                m_FileBulkOperationController.PhaseChanged += HandleControllerPhaseChanged;
                m_FileBulkOperationController.Stopped += HandleControllerStopped;
            }

            // Events raised before the controller was attached are missed, so its current phase is
            // applied here to load the matching agent. Passing null detaches the controller and
            // leaves the stored agents as they are.
            if (m_FileBulkOperationController != null)
                HandleControllerPhase(m_FileBulkOperationController.Phase);
            UpdateActivityMonitoring();
        }

        /// <summary>
        /// Uses the new phase from the event args, because the controller's Phase property may not
        /// have changed yet while PhaseChanging is raised.
        /// </summary>
        void HandleControllerPhaseChanging(object sender, FileBulkOperationControllerPhaseChangingEventArgs e)
        {
            HandleControllerPhase(e.NewPhase);
        }

        void HandleControllerPhaseChanged(object sender, EventArgs e)
        {
            UpdateActivityMonitoring();
        }

        /// <summary>
        /// RequestStop runs on the raising thread. Completion is queued with BeginInvoke at Render
        /// priority so the caller is not blocked, and any exception from CompleteWithResult is
        /// swallowed.
        /// </summary>
        void HandleControllerStopped(object sender, FileBulkOperationControllerStopEventArgs e)
        {
            RequestStop();

            _ = Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    try
                    {
                        CompleteWithResult(null);
                    }
                    catch
                    {
                    }
                }),
                DispatcherPriority.Render);
        }

        /// <summary>
        /// Only Preparation and Operation load an agent; other phases are ignored.
        /// Dispatcher.Invoke runs the setter on the window's thread and blocks the caller until it
        /// returns, so the agent and its subscription are in place before this handler returns.
        /// </summary>
        void HandleControllerPhase(FileBulkOperationControllerPhases phase)
        {
            if (m_FileBulkOperationController == null)
                return;

            switch (phase)
            {
                case FileBulkOperationControllerPhases.Preparation:
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            PreparationAgent(m_FileBulkOperationController.GetPreparationAgent());
                        }));
                    }
                    break;

                case FileBulkOperationControllerPhases.Operation:
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            OperationAgent(m_FileBulkOperationController.GetOperationAgent());
                        }));
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on attach and after each completed phase change. The title changes only when a
        /// preparation agent is a directory-creation file list builder; other agents leave it as it
        /// is.
        /// </summary>
        void UpdateActivityMonitoring()
        {
            if (m_FileBulkOperationController == null)
                return;

            if (m_FileBulkOperationController.Phase == FileBulkOperationControllerPhases.Preparation)
            {
                if (m_FileBulkOperationController.GetPreparationAgent() is IDirectoryCreationFileListBuilder directoryFileListBuilder)
                {
                    Dispatcher.Invoke(new Action(() =>
                      {
                          TryTitleWithTargetFolder(directoryFileListBuilder);
                      }));
                }
            }
        }

        /// <summary>
        /// Reached only through the IInitializable interface; it does nothing except call
        /// BeginWait.
        /// </summary>
        void IInitializable.Initialize()
        {
            BeginWait();
        }

        IFileBulkOperationPreparationAgent m_PreparationAgent;

        IFileBulkOperationPreparationAgent PreparationAgent()
        {
            return m_PreparationAgent;
        }

        /// <summary>
        /// Follows the same swap pattern as SetController: an equal value returns early, and the
        /// old agent's Stopped handler is removed before the new one is added.
        /// </summary>
        void PreparationAgent(IFileBulkOperationPreparationAgent value)
        {
            if (m_PreparationAgent == value)
                return;

            if (m_PreparationAgent != null)
            {
                m_PreparationAgent.Stopped -= HandleAgentStopped;
            }

            m_PreparationAgent = value;

            if (m_PreparationAgent != null)
            {
                m_PreparationAgent.Stopped += HandleAgentStopped;
            }
        }

        /// <summary>
        /// Only stops that carry an ErrorException are handled; a stop without an error does
        /// nothing here.
        /// </summary>
        void HandleAgentStopped(object sender, FileBulkOperationPreparationStopEventArgs e)
        {
            if (e.ErrorException != null)
            {
                // Display the aborted dialog box.
                RequestStop();

                Dispatcher.Invoke(new Action(() =>
                {
                    m_MessageBoxService.Show(
                        this,
                        e.ErrorException.Message,
                        AmmyUiTexts.Title,
                        specificTitle: AmmyUiTexts.FatalErrorOccurred);

                    Close();
                }));
            }
        }

        IFileBulkOperationAgent m_OperationAgent;

        /// <summary>
        /// Gets the file bulk operation agent.
        /// </summary>
        IFileBulkOperationAgent OperationAgent()
        {
            return m_OperationAgent;
        }

        /// <summary>
        /// Sets the file bulk operation agent.
        /// </summary>
        void OperationAgent(IFileBulkOperationAgent value)
        {
            if (m_OperationAgent == value)
                return;

            if (m_OperationAgent != null)
            {
                m_OperationAgent.ErrorOccured -= HandleAgentErrorOccured;
            }

            m_OperationAgent = value;

            // The title comes from the parent of the first operation item's source node. For
            // example, if the provider's term for that parent is "Documents", the title becomes
            // the fixed prefix followed by "Documents". Any failure, such as a null agent, an
            // empty OperationItems list or a failed provider lookup, is swallowed, and the title
            // stays unchanged.
            try
            {
                var sourceProject = m_OperationAgent.Parameters.SourceProject;
                var sourceServiceName = m_OperationAgent.Parameters.SourceServiceName;

                var sourceParentID = m_FileSystemProviderService
                    .GetProvider(sourceProject, sourceServiceName)
                    .GetParentNodeID(m_OperationAgent.Parameters.OperationItems[0].SourceLocation.FileSystemNodeID);

                TryTitleWithSourceFolder(sourceProject, sourceServiceName, sourceParentID);
            }
            catch
            { }

            // ErrorOccured is attached after the title attempt, so a failed title lookup never
            // prevents the subscription.
            if (m_OperationAgent != null)
            {
                m_OperationAgent.ErrorOccured += HandleAgentErrorOccured;
            }
        }

        /// <summary>
        /// Builds the title from the fixed prefix and the provider's child container term for the
        /// parent ID; any error keeps the previous title.
        /// </summary>
        void TryTitleWithSourceFolder(IProject project, string serviceName, string parentID)
        {
            try
            {
                var fileSystemContextInfoProvider = m_FileSystemContextInfoProviderService.GetProvider(project, serviceName);
                Title = $"JalvaDor: {fileSystemContextInfoProvider.GetChildContainerTerm(parentID)}";
            }
            catch { }
        }

        /// <summary>
        /// Stops first, then asks the user on the UI thread. When ConfirmSecondary returns false
        /// the window closes; otherwise it stays open.
        /// </summary>
        void HandleAgentErrorOccured(object sender, FileBulkOperationErrorEventArgs e)
        {
            RequestStop();

            Dispatcher.Invoke(new Action(() =>
              {
                  if (!m_MessageBoxService.ConfirmSecondary(
                      this,
                      e.Exception.Message,
                      AmmyUiTexts.Title2,
                      specificTitle: AmmyUiTexts.OperationFailed))
                  {
                      Close();
                  }
              }));
        }

        /// <summary>
        /// The button click and the routed command share one path, so both behave the same way.
        /// </summary>
        void HandleAbortOrCloseClick(object sender, RoutedEventArgs e)
        {
            PerformAbortOrClose();
        }

        void HandleAbortOrCloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            PerformAbortOrClose();
        }

        /// <summary>
        /// When GetBusyState returns true the window closes directly; otherwise only the controller
        /// is asked to cancel, and this method does not close the window.
        /// </summary>
        void PerformAbortOrClose()
        {
            if (GetBusyState())
            {
                Close();
            }
            else
            {
                m_FileBulkOperationController.Cancel();
            }
        }
    }
}
