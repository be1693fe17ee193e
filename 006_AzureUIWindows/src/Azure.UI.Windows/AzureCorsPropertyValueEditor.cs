/*
 * Edits a CORS configuration as a modal property value. The caller supplies a query procedure that
 * loads the configuration, and sets the project, display name, description and default text
 * through setters. ShowModalUi runs a load operation through the operation service, with
 * QueryCorsSettingAsync as the worker, and hands the outcome to ValueQueried when the operation
 * stops. A cancel request from the operation UI cancels a token source local to that call. The
 * imports are lazy, so the instance must have them satisfied before ShowModalUi runs.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Files.Cors;
using System.Threading;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using System.Threading.Tasks;

internal sealed partial class CloudPropertyValueEditor : IPropertyValueEditor
{
    /// <summary>
    /// Never null after construction; the procedure takes the operation's cancellation token and
    /// yields the configuration to show.
    /// </summary>
    private Func<CancellationToken, Task<CorsConfiguration>> m_queryProc;
    private IProject m_project;
    private string m_displayName;
    private string m_description;

    [Import]
    private Lazy<ICorsEditorService> m_editorService;

    [Import]
    private Lazy<IFilePropertySavingUIService> m_savingUIService;

    [Import]
    private Lazy<IMessageBoxService> m_messageBoxService;

    [Import]
    private Lazy<IOperationService> m_operationService;

    private IPropertyValueEditorHost m_host;

    /// <summary>
    /// Starts as the shared CORS property name string and can be replaced through SetDefaultValue.
    /// </summary>
    private string m_defaultValue = JalvaDor.Contracts.Files.Resources.Strings.CorsFileSystemPropertyName;

    /// <summary>
    /// Initializes a new instance of this class using the specified parameters.
    /// </summary>
    /// <param name="queryProc">
    /// Procedure that returns a CORS configuration to use as the value. The parameter represents
    /// operations' cancellation indicator.
    /// </param>
    public CloudPropertyValueEditor(
        Func<CancellationToken, Task<CorsConfiguration>> queryProc
        )
    {
        // Rejecting null here lets later calls invoke the procedure without checking it.
        if (queryProc == null)
            throw new ArgumentNullException(nameof(queryProc));

        m_queryProc = queryProc;
    }

    public IProject GetProject()
    {
        return m_project;
    }

    public void SetProject(IProject value)
    {
        m_project = value;
    }

    public string GetDisplayName()
    {
        return m_displayName;
    }

    public void SetDisplayName(string value)
    {
        m_displayName = value;
    }

    public string GetDescription()
    {
        return m_description;
    }

    public void SetDescription(string value)
    {
        m_description = value;
    }

    public string GetDefaultValue()
    {
        return m_defaultValue;
    }

    public void SetDefaultValue(string value)
    {
        m_defaultValue = value;
    }

    public PropertyValueEditorMode Mode => PropertyValueEditorMode.Modal;

    public void ShowModalUi()
    {
        // The source lives only for the ShowOperationUI call; the using block disposes of it when
        // that call returns.
        var cts = new CancellationTokenSource();
        var operationParameters = new OperationParameters<CorsConfiguration>()
        {
            Type = OperationType.Load,
            AsyncWorker = QueryCorsSettingAsync,
            CancellationRequestedCallback = () => cts.Cancel(),
            StoppedCallback = ValueQueried,
        };

        // Execute...
        using (cts)
            m_operationService.Value.ShowOperationUI(operationParameters);
    }

    public IPropertyValueEditorHost Host
    {
        get
        {
            return m_host;
        }

        set
        {
            m_host = value;
        }
    }

    public object[] DropDownItems
    {
        get
        {
            return null;
        }
    }
}
