/*
 * Runs a bulk file operation in two stages. A preparation agent runs first; when it stops without
 * cancellation or error, its result goes to the imported bulk operations service, which supplies
 * an operation agent to run. Each phase change raises PhaseChanging before the new phase is set
 * and PhaseChanged after. Stopped reports the phase the run ended in and why. The isRunning flag,
 * the current phase and both agents are shared by Start, Cancel and the two stop handlers.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Files.Operations;

internal sealed class BulkOperationController
    : IFileBulkOperationController, IBackgroundOperation
{
    /// <summary>
    /// Filled by MEF composition; Lazy defers creating the service until Value is first read, which
    /// happens only after preparation succeeds.
    /// </summary>
    [Import]
    private Lazy<IFileBulkOperationsService> bulkOperationsService;

    public BulkOperationController(IFileBulkOperationPreparationAgent prepAgent)
    {
        if (prepAgent == null)
            throw new ArgumentNullException(ResourceStrings.GetResourceText(461353103));

        preparationAgent = prepAgent;

        SetPhase(
            FileBulkOperationControllerPhases.NotStarted);
    }

    public void Start()
    {
        // A second Start is rejected until a stop handler clears isRunning.
        if (IsRunning)
            throw new InvalidOperationException();

        isRunning = true;

        RaisePhaseChanging(
            FileBulkOperationControllerPhases.Preparation);

        // Subscribing before Start means a Stopped event raised synchronously inside Start is
        // still handled.
        preparationAgent.Stopped += OnPreparationAgentStopped;
        preparationAgent.Start();

        SetPhase(
            FileBulkOperationControllerPhases.Preparation);
    }

    public void Cancel()
    {
        RaisePhaseChanging(
            FileBulkOperationControllerPhases.NotStarted);

        // Each agent is copied to a local so the null check, the IsRunning check and Cancel all
        // act on the same instance, even if operationAgent is reassigned meanwhile.
        var prepAgent = preparationAgent;

        if (prepAgent != null && prepAgent.IsRunning)
            prepAgent.Cancel();

        var agent = operationAgent;

        if (agent != null && agent.IsRunning)
            agent.Cancel();

        SetPhase(
            FileBulkOperationControllerPhases.NotStarted);
    }

    public bool IsRunning
    {
        get
        {
            return isRunning;
        }
    }

    private void OnPreparationAgentStopped(
        object sender,
        FileBulkOperationPreparationStopEventArgs e)
    {
        // The preparation agent is readonly and reused, so unsubscribing here keeps a later Start
        // from adding a second handler.
        preparationAgent.Stopped -= OnPreparationAgentStopped;

        FileBulkOperationControllerStopEventArgs reason = null;

        // Cancellation is checked before the error, so a cancelled run is reported as Canceled
        // even if an exception is also set.
        if (e.IsCancelled)
        {
            // The execution was cancelled.
            reason = new FileBulkOperationControllerStopEventArgs(
                FileBulkOperationControllerPhases.Preparation,
                FileBulkOperationControllerStopReason.Canceled);
        }
        else
        if (e.ErrorException != null)
        {
            // An exception has occurred during execution.
            reason = new FileBulkOperationControllerStopEventArgs(
                FileBulkOperationControllerPhases.Preparation,
                FileBulkOperationControllerStopReason.Error,
                e.ErrorException);
        }

        if (reason != null)
        {
            RaisePhaseChanging(
                FileBulkOperationControllerPhases.Preparation);

            isRunning = false;
            // Stopped is raised before the phase returns to NotStarted, so its handlers still see
            // the Preparation phase.
            Stopped?.Invoke(this, reason);

            SetPhase(
                FileBulkOperationControllerPhases.NotStarted);

            return;
        }

        // Only reached when preparation was neither cancelled nor failed; its result selects the
        // operation agent.
        operationAgent = bulkOperationsService.Value.GetBulkOperationAgent(e.Result);

        RaisePhaseChanging(
            FileBulkOperationControllerPhases.Operation);

        // The handler is attached before Start for the same reason as the preparation agent.
        operationAgent.Stopped += OnOperationAgentStopped;
        operationAgent.Start();

        SetPhase(
             FileBulkOperationControllerPhases.Operation);
    }

    private void OnOperationAgentStopped(
        object sender,
        FileBulkOperationStopEventArgs e)
    {
        RaisePhaseChanging(
            FileBulkOperationControllerPhases.NotStarted);

        isRunning = false;
        operationAgent.Stopped -= OnOperationAgentStopped;

        // Any stop reason other than Cancelled or Error, including an unlisted one, is reported as
        // Completed.
        var reason = FileBulkOperationControllerStopReason.Completed;

        switch (e.Reason)
        {
            case FileBulkOperationStopReason.Cancelled:
                {
                    reason = FileBulkOperationControllerStopReason.Canceled;
                    break;
                }

            case FileBulkOperationStopReason.Error:
                {
                    reason = FileBulkOperationControllerStopReason.Error;
                    break;
                }
        }

        // The count of completed operations and any exception are passed through, so a cancelled
        // run still reports partial progress.
        Stopped?.Invoke(
            this,
            new FileBulkOperationControllerStopEventArgs(
                FileBulkOperationControllerPhases.Operation,
                reason,
                e.Exception,
                e.CompletedOperations));

        SetPhase(
            FileBulkOperationControllerPhases.NotStarted);
    }

    //
    // PhaseChanging/PhaseChanged support
    //

    public FileBulkOperationControllerPhases Phase
    {
        get
        {
            return phase;
        }
    }

    private void SetPhase(
        FileBulkOperationControllerPhases phase)
    {
        // PhaseChanged fires only on a real change; PhaseChanging, by contrast, is raised on every
        // call to RaisePhaseChanging.
        if (this.phase == phase)
            return;

        this.phase = phase;
        PhaseChanged?.Invoke(this, EventArgs.Empty);
    }

    private void RaisePhaseChanging(
        FileBulkOperationControllerPhases phase)
    {
        PhaseChanging?.Invoke(
            this,
            new FileBulkOperationControllerPhaseChangingEventArgs(phase));
    }

    public event EventHandler<FileBulkOperationControllerPhaseChangingEventArgs> PhaseChanging;

    public event EventHandler PhaseChanged;

    //
    // Agent management.
    //

    private volatile bool isRunning;
    private readonly IFileBulkOperationPreparationAgent preparationAgent;
    private IFileBulkOperationAgent operationAgent;

    public IFileBulkOperationPreparationAgent GetPreparationAgent()
    {
        return preparationAgent;
    }

    public IFileBulkOperationAgent GetOperationAgent()
    {
        // Returns null until preparation has succeeded at least once.
        return operationAgent;
    }

    private FileBulkOperationControllerPhases phase;

    public event EventHandler<FileBulkOperationControllerStopEventArgs> Stopped;
}
