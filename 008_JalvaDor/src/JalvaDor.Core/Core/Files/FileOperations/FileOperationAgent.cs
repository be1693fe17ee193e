/*
 * Moves a location by running two inner agents from the imported service one after the other: a
 * copy from source to target, then, only if the copy succeeds, a delete of the source. The inner
 * agent that is running is kept in a shared field so Cancel can reach it, and its Stopped event
 * moves control to the next step. The Stopped event reports a failure from either step, a cancel,
 * or the delete agent's result.
 */
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.Operations;

internal sealed class FileOperationAgent : JalvaDor.Contracts.Files.Operations.IFileOperationAgent
{
    #region Fields
    private JalvaDor.Contracts.Files.Operations.FileOperationParameters _parameters;

    /// <summary>
    /// Filled in by MEF composition; Start and StartDelete both call it, so it must be set before
    /// Start.
    /// </summary>
    [System.ComponentModel.Composition.Import]
    private JalvaDor.Contracts.Files.Operations.IFileOperationsService _fileOperationsService;

    /// <summary>
    /// Volatile because these flags are written on the caller's thread and read in inner agents'
    /// callbacks, which may run elsewhere.
    /// </summary>
    private volatile bool _isRunning;
    private volatile bool _cancelRequested;

    /// <summary>
    /// Guarded by lock(this); null before the copy starts, between copy and delete, and after
    /// either step stops.
    /// </summary>
    private JalvaDor.Contracts.Files.Operations.IFileOperationAgent _currentAgent;
    #endregion

    #region Constructor
    public FileOperationAgent()
    {
    }
    #endregion

    #region Built-In Event Handlers
    private void OnInnerProgressChanged(object sender, JalvaDor.Contracts.Files.Operations.FileOperationProgressChangeEventArgs e)
    {
      OnProgressChanged(e);
    }

    /// <summary>
    /// Unsubscribes from the finished copy agent so it can no longer reach this agent, then chains
    /// to the delete on success or passes a cancel or failure straight to listeners.
    /// </summary>
    private void OnCopyStopped(object sender, JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs e)
    {
      lock (this)
      {
        _currentAgent = null;
      }

      var agent = (JalvaDor.Contracts.Files.Operations.IFileOperationAgent)sender;

      agent.ProgressChanged -= OnInnerProgressChanged;
      agent.Stopped -= OnCopyStopped;

      if (e.Reason == JalvaDor.Contracts.Files.Operations.FileOperationStopReason.Success)
      {
        StartDelete();
        return;
      }

      _isRunning = false;
      OnStopped(e);
    }

    /// <summary>
    /// The delete step's stop arguments become the final result of the whole operation.
    /// </summary>
    private void OnDeleteStopped(object sender, JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs e)
    {
      lock (this)
      {
        _currentAgent = null;
      }

      var agent = (JalvaDor.Contracts.Files.Operations.IFileOperationAgent)sender;

      agent.Stopped -= OnDeleteStopped;

      _isRunning = false;

      OnStopped(e);
    }
    #endregion

    #region IFileOperationAgent Members

    public JalvaDor.Contracts.Files.Operations.FileOperationParameters Parameters
    {
      get
      {
        return _parameters;
      }

      set
      {
        _parameters = value;
      }
    }

    public System.Boolean IsRunning
    {
      get
      {
        return _isRunning;
      }
    }

    public event System.EventHandler<JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs> Stopped;

    public event System.EventHandler<JalvaDor.Contracts.Files.Operations.FileOperationProgressChangeEventArgs> ProgressChanged;

    public void Start()
    {
      if (Parameters == null || IsRunning)
        throw new System.InvalidOperationException();

      // Resets a cancel left over from an earlier run so it cannot stop this run's delete step.
      _cancelRequested = false;
      _isRunning = true;

      // Initiate a highlevel move operation.
      try
      {
        var op = _fileOperationsService.GetFileOperationAgent(new JalvaDor.Contracts.Files.Operations.FileOperationParameters
        {
          OperationType = JalvaDor.Contracts.Files.Operations.FileOperationType.Copy,
          SourceLocation = Parameters.SourceLocation,
          TargetLocation = Parameters.TargetLocation,
          Annotations = Parameters.Annotations
        });

        lock (this)
        {
          _currentAgent = op;
        }

        // Handlers are attached before Start so events raised during Start are not missed.
        op.ProgressChanged += OnInnerProgressChanged;
        op.Stopped += OnCopyStopped;

        op.Start();
      }
      catch (System.Exception ex)
      {
        // Errors from creating or starting the copy are reported through Stopped as a failure
        // instead of being thrown.
        _isRunning = false;
        OnStopped(new JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs
        {
          Reason = JalvaDor.Contracts.Files.Operations.FileOperationStopReason.Failure,
          Exception = ex
        });
      }
    }

    private void StartDelete()
    {
      try
      {
        var op = _fileOperationsService.GetFileOperationAgent(new JalvaDor.Contracts.Files.Operations.FileOperationParameters
        {
          OperationType = JalvaDor.Contracts.Files.Operations.FileOperationType.Delete,
          Annotations = Parameters.Annotations,
          SourceLocation = Parameters.SourceLocation
        });

        // Catches a Cancel that arrived after the copy finished, when no inner agent was current
        // to forward it to, so the source is not deleted.
        if (_cancelRequested)
        {
          _isRunning = false;
          OnStopped(new JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs
          {
            Reason = JalvaDor.Contracts.Files.Operations.FileOperationStopReason.Cancel
          });
          return;
        }

        lock (this)
        {
          _currentAgent = op;
        }

        // Only Stopped is wired here, so the delete step raises no progress events to listeners.
        op.Stopped += OnDeleteStopped;

        op.Start();
      }
      catch (System.Exception ex)
      {
        _isRunning = false;
        OnStopped(new JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs
        {
          Reason = JalvaDor.Contracts.Files.Operations.FileOperationStopReason.Failure,
          Exception = ex
        });
      }
    }

    /// <summary>
    /// Cancels the file operation.
    /// </summary>
    public void Cancel()
    {
      if (!IsRunning)
        return;

      JalvaDor.Contracts.Files.Operations.IFileOperationAgent agent;

      lock (this)
      {
        agent = _currentAgent;
      }

      // The flag is set even when no inner agent is current, so a cancel between the two steps is
      // still honored by StartDelete.
      _cancelRequested = true;
      if (agent != null)
        agent.Cancel();
    }
    #endregion

    #region Event Emitters
    private void OnProgressChanged(JalvaDor.Contracts.Files.Operations.FileOperationProgressChangeEventArgs e)
    {
      // Copying the delegate to a local avoids a null call if the last handler unsubscribes
      // between the check and the call.
      var handler = ProgressChanged;

      if (handler != null)
        handler(this, e);
    }

    private void OnStopped(JalvaDor.Contracts.Files.Operations.FileOperationStopEventArgs e)
    {
      var handler = Stopped;

      if (handler != null)
        handler(this, e);
    }
    #endregion

  }
