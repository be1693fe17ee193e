using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell.MessageBox;

/// <summary>
/// Provides user interface for Google Cloud file system CORS configuration.
/// </summary>
internal sealed partial class CorsPropertyEditor : IPropertyValueEditor
{
    private Func<CancellationToken, Task<CorsConfiguration>> corsConfigurationLoader;

    private IProject project;

    private string currentValue;

    private string originalValue;

    [Import]
    private Lazy<ICorsEditorService> corsEditorService;

    [Import]
    private Lazy<IFilePropertySavingUIService> propertySavingUIService;

    [Import]
    private Lazy<IMessageBoxService> messageBoxService;

    [Import]
    private Lazy<IOperationService> operationService;

    private IPropertyValueEditorHost host;

    /// <summary>
    /// The default value.
    /// </summary>
    private string defaultValue = StringTable.GetString(-2010400297);

    /// <summary>
    /// Initializes a new instance of the <see cref="CorsPropertyEditor"/> class.
    /// </summary>
    /// <param name="corsConfigurationLoader">
    /// The CORS configuration loader.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when one or more required arguments are null.
    /// </exception>
    public CorsPropertyEditor(Func<CancellationToken, Task<CorsConfiguration>> corsConfigurationLoader)
    {
        if (corsConfigurationLoader == null)
            throw new ArgumentNullException(StringTable.GetString(-2010400292));
        this.corsConfigurationLoader = corsConfigurationLoader;
    }

    /// <summary>
    /// Gets the project.
    /// </summary>
    /// <returns>
    /// The project.
    /// </returns>
    public IProject GetProject()
    {
        return project;
    }

    /// <summary>
    /// Sets the project.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    public void SetProject(IProject value)
    {
        project = value;
    }

    /// <summary>
    /// Gets the current value.
    /// </summary>
    /// <returns>
    /// The string.
    /// </returns>
    public string GetCurrentValue()
    {
        return currentValue;
    }

    /// <summary>
    /// Sets the current value.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    public void SetCurrentValue(string value)
    {
        currentValue = value;
    }

    /// <summary>
    /// Gets the original value.
    /// </summary>
    /// <returns>
    /// The string.
    /// </returns>
    public string GetOriginalValue()
    {
        return originalValue;
    }

    /// <summary>
    /// Sets the original value.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    public void SetOriginalValue(string value)
    {
        originalValue = value;
    }

    /// <summary>
    /// Gets the default value.
    /// </summary>
    /// <returns>
    /// The default value.
    /// </returns>
    public string GetDefaultValue()
    {
        return defaultValue;
    }

    /// <summary>
    /// Sets the default value.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    public void SetDefaultValue(string value)
    {
        defaultValue = value;
    }

    /// <summary>
    /// Gets the mode.
    /// </summary>
    public PropertyValueEditorMode Mode
    {
        get
        {
            return PropertyValueEditorMode.Modal;
        }
    }

    /// <summary>
    /// Shows modal UI.
    /// </summary>
    public void ShowModalUi()
    {
        CorsEditorState state = new CorsEditorState();
        state.owner = this;
        state.cancellationSource = new CancellationTokenSource();
        OperationParameters<CorsConfiguration> parameters = new OperationParameters<CorsConfiguration>
        {
            Type = OperationType.Load,
            AsyncWorker = state.dd,
            CancellationRequestedCallback = state.op,
            StoppedCallback = state.dd,
        };
        using (state.cancellationSource)
        {
            operationService.Value.ShowOperationUI(parameters);
        }
    }

    /// <summary>
    /// Gets or sets the host.
    /// </summary>
    /// <returns>
    /// The host.
    /// </returns>
    public IPropertyValueEditorHost Host
    {
        get
        {
            return host;
        }

        set
        {
            host = value;
        }
    }

    /// <summary>
    /// Gets the drop down items.
    /// </summary>
    public object[] DropDownItems
    {
        get
        {
            return null;
        }
    }

    private sealed partial class CorsEditorState
    {
        public CorsPropertyEditor owner;

        public CancellationTokenSource cancellationSource;

        public CorsEditorState()
        {
        }
    }
}
