/// <summary>
/// Caches one editor per project and key, hands asynchronous loads to the imported property-editor
/// service under unique session keys, and clears those sessions either at once or after a
/// cancellable delay. The delayed clear and the next load share the pendingLoad token source:
/// starting a load cancels any pending delayed clear, and a newer delayed clear replaces an older
/// one.
/// </summary>
internal abstract class DebouncedEditorLoader<TEditor> where TEditor : class
{
    [System.ComponentModel.Composition.Import]
    private JalvaDor.Contracts.PropertyEditor.IPropertyEditorService editorService;
    /// <summary>
    /// Editors stay cached while their key string is reachable; the table compares keys by
    /// reference, not by value.
    /// </summary>
    private readonly System.Runtime.CompilerServices.ConditionalWeakTable<string, TEditor> editors = new System.Runtime.CompilerServices.ConditionalWeakTable<string, TEditor>();
    private string sessionId = System.Guid.NewGuid().ToString();
    private System.Threading.CancellationTokenSource pendingLoad;
    protected TEditor GetOrCreateEditor(JalvaDor.Contracts.Projects.IProject project, string key)
    {
        System.Guid projectId = project.ID;
        // Interning makes equal project-and-key strings the same instance, so for example the same
        // project ID followed by "Props" finds the cached editor again.
        string editorKey = string.Intern(projectId.ToString() + key);
        return editors.GetValue(editorKey, (string unused) => CreateEditor(project, key));
    }
    protected abstract TEditor CreateEditor(JalvaDor.Contracts.Projects.IProject project, string key);
    protected void LoadEditor(JalvaDor.Contracts.Projects.IProject project, string key, System.Func<TEditor, System.Threading.CancellationToken, System.Threading.Tasks.Task<JalvaDor.Contracts.PropertyEditor.PropertyEditorLoadingResult>> load, string sessionName)
    {
        // Cancels a pending delayed clear so it cannot wipe the session this load is about to
        // open.
        CancelPendingLoad();
        if (project == null)
        {
            EditorService.Clear();
            return;
        }
        TEditor editor = GetOrCreateEditor(project, key);
        if (editor == null)
        {
            return;
        }
        // Each call gets a fresh key, because BuildSessionKey appends a new GUID.
        string sessionKey = BuildSessionKey(sessionName);
        EditorService.Load(sessionKey, token => load(editor, token));
    }
    protected string SessionId
    {
        get
        {
            return sessionId;
        }
        private set
        {
            sessionId = value;
        }
    }
    protected JalvaDor.Contracts.PropertyEditor.IPropertyEditorService EditorService
    {
        get
        {
            return editorService;
        }
    }
    protected string BuildSessionKey(string sessionName)
    {
        // The key holds this loader's SessionId, the session name (empty if null) and a new GUID,
        // so two loads never share a key.
        return string.Format(ResourceStrings.GetResourceText(461349271), SessionId, sessionName ?? string.Empty, System.Guid.NewGuid().ToString());
    }
    public void Clear(string sessionName = null, bool delayed = false, int delayMilliseconds = 500)
    {
        if (delayed)
        {
            ClearDelayed(sessionName, delayMilliseconds);
            return;
        }
        ClearSession(sessionName);
    }
    private void ClearSession(string sessionName)
    {
        // With no name, every session in the service is cleared, not only this loader's.
        if (string.IsNullOrEmpty(sessionName))
        {
            editorService.Clear();
            return;
        }
        string currentSessionId = editorService.CurrentSessionID;
        if (string.IsNullOrEmpty(currentSessionId))
        {
            return;
        }
        // Only a current session whose ID begins with this loader's SessionId and the given name
        // is cleared; other sessions stay.
        string prefix = string.Format(ResourceStrings.GetResourceText(461349253), SessionId, sessionName ?? string.Empty);
        if (!currentSessionId.StartsWith(prefix, System.StringComparison.Ordinal))
        {
            return;
        }
        editorService.Clear(currentSessionId);
    }
    protected void CancelPendingLoad()
    {
        // Taking the source out atomically means only one caller cancels it.
        System.Threading.CancellationTokenSource previous = System.Threading.Interlocked.Exchange(ref pendingLoad, null);
        if (previous != null)
        {
            try
            {
                // Cancel exceptions are ignored; the source may already have been disposed in
                // ClearDelayed's finally block.
                previous.Cancel();
            }
            catch
            {
            }
        }
    }
    private async void ClearDelayed(string sessionName, int delayMilliseconds)
    {
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
        // A newer delayed clear replaces and cancels the older one, so only the last request
        // within the delay runs.
        System.Threading.CancellationTokenSource previous = System.Threading.Interlocked.Exchange(ref pendingLoad, cts);
        if (previous != null)
        {
            try
            {
                previous.Cancel();
            }
            catch
            {
            }
        }
        try
        {
            try
            {
                await System.Threading.Tasks.Task.Delay(delayMilliseconds, cts.Token).ConfigureAwait(continueOnCapturedContext: false);
                if (cts.IsCancellationRequested)
                {
                    return;
                }
            }
            finally
            {
                cts.Dispose();
                // Resets the field only if it still holds this source, so a newer request's source
                // is not dropped.
                System.Threading.Interlocked.CompareExchange(ref pendingLoad, null, cts);
            }
        }
        catch (System.OperationCanceledException)
        {
            return;
        }
        // Reached only when the delay ran to the end without cancellation.
        ClearSession(sessionName);
    }
}
