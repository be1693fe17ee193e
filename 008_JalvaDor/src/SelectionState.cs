/// <summary>
/// Holds only state fields: a path string, two flags, a ConfigRecord array and two integer indices.
/// </summary>
sealed class SelectionState : ByteSourceBase
{
    string m_LogItemPath;
    bool m_FileListBuilderSuccessful;
    bool m_Cancelled;
    ConfigRecord[] m_OperationTypeSpecificProgressMonitors;
    /// <summary>
    /// Both indices start at -1, outside any valid array position.
    /// </summary>
    int m_OperationTypeSpecificProgressMonitorIndex = -1;
    int m_OperationTypeSpecificProgressMonitorIndexToDispose = -1;
}
