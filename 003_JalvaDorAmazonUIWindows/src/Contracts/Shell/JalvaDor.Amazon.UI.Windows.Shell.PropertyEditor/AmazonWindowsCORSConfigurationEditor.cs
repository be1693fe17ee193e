/*
 * Modal property editor for a bucket's CORS configuration. ShowModalUi runs the injected loader as
 * a cancellable load operation through the operation service. If the load succeeds, it opens the
 * CORS editor on the loaded configuration, or on a new empty one if the loader returned null. When
 * the editor reports acceptance, the edited configuration goes to the property-saving UI as a
 * single BucketCORS change for the current project. The caption titles both the error box and the
 * editor; a cancelled load ends silently.
 */
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell.MessageBox;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

internal sealed class CorsPropertyEditor :
    IPropertyValueEditor {
    /// <summary>
    /// Loader supplied at construction; it receives the token from the operation's
    /// CancellationTokenSource.
    /// </summary>
    private readonly Func<
        CancellationToken,
        Task<CorsConfiguration>> _getConfigurationAsync;

    private IProject
        mProject;

    private string
        _caption;

    private string _helpText;

    /// <summary>
    /// Starts from the string table and can be replaced through SetDefaultValue.
    /// </summary>
    private string _defaultValue = StringTable.DecryptString ( 47007205 );

    /// <summary>
    /// The Lazy imports resolve each service only on first .Value, which happens inside
    /// ShowModalUi.
    /// </summary>
    [Import] private Lazy<ICorsEditorService> mCORSEditorService;

    [Import] private Lazy<IFilePropertySavingUIService> mPropertySavingUIService;

    [Import] private Lazy<IMessageBoxService> mMessageBoxService;

    [Import] private Lazy<IOperationService> mOperationService;

    /// <summary>Creates a new instance of this class.</summary>
    public CorsPropertyEditor(
        Func<
            CancellationToken,
            Task<CorsConfiguration>> getConfigurationAsync) {
        if (getConfigurationAsync == null) {
            throw new
                ArgumentNullException(
                    StringTable.DecryptString ( 47008409 ));
        }

        _getConfigurationAsync =
            getConfigurationAsync;
    }

    public IProject
        GetProject() {
        return
            mProject;
    }

    public void SetProject(IProject project) {
        mProject =
            project;
    }

    public string
        GetCaption() {
        return
            _caption;
    }

    public void SetCaption(string caption) {
        _caption =
            caption;
    }

    public string GetHelpText() {
        return
            _helpText;
    }

    public void SetHelpText(string helpText) {
        _helpText =
            helpText;
    }

    public string
        GetDefaultValue() {
        return
            _defaultValue;
    }

    public void SetDefaultValue(string defaultValue) {
        _defaultValue =
            defaultValue;
    }

    #region Implementation of IPropertyValueEditor

    public PropertyValueEditorMode Mode {
        get {
            return
                PropertyValueEditorMode.Modal;
        }
    }

    public void ShowModalUi() {
        // The worker and the cancel callback both capture this source, so a cancel request from
        // the operation UI reaches the loader through cts.Token.
        using (
            var
                cts =
                    new CancellationTokenSource()) {
            var configuration =
                new OperationParameters<CorsConfiguration> {
                    Type =
                        OperationType.Load,
                    AsyncWorker =
                        () => {
                            return
                                _getConfigurationAsync(
                                    cts.Token);
                        },
                    CancellationRequestedCallback =
                        () => { cts.Cancel(); },
                    StoppedCallback =
                        eventArgs => {
                            // A cancelled load shows neither an error nor the editor.
                            if (eventArgs.IsCancelled) {
                                return;
                            }

                            // On failure, the exception message is shown with the editor caption
                            // as the title, and nothing is edited.
                            if (!eventArgs.IsSucceeded) {
                                mMessageBoxService.Value.Show(
                                    eventArgs.ErrorException.Message,
                                    _caption,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                return;
                            }

                            // A null result still opens the editor, starting from an empty
                            // configuration.
                            var cors = eventArgs.Result ?? new CorsConfiguration();
                            // A false result from the editor ends the flow without saving.
                            if (!mCORSEditorService.Value.ShowEditorUI(cors, _caption)) {
                                return;
                            }

                            // The saving UI gets exactly one change, whose new value is the
                            // configuration object the editor worked on.
                            mPropertySavingUIService.Value.ShowSavingChangesUI(
                                new FilePropertySavingChangesParameters {
                                    Project = mProject,
                                    ChangeInfos = new[] {
                                        new FilePropertyChangeInfo {
                                            FileNodeID = _helpText,
                                            NewValue = cors,
                                            ChangeType = FilePropertyChangeTypes.BucketCORS
                                        }
                                    }
                                });
                        }
                };

            mOperationService.Value.ShowOperationUI(
                configuration);
        }
    }

    public IPropertyValueEditorHost
        Host { get; set; }

    /// <summary>
    /// Being a modal editor, it offers no drop-down list.
    /// </summary>
    public object[] DropDownItems { get { return null; } }

    #endregion
}
