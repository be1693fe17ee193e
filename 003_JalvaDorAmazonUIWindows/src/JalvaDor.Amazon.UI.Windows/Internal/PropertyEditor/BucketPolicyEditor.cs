/*
 * Edits a bucket policy value in a property grid through a modal dialog. The host must be set
 * before ShowModalUi runs, and the edited property's Tag must hold a ProjectNodeSelection, which
 * is handed to the view. When the dialog returns true, the property's value becomes the bucket
 * policy of the first node in the selection the view reports back.
 */
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell;
using DirectoryCreation;


/// <summary>
/// Represents an Amazon bucket policy value editor.
/// </summary>
internal sealed class BucketPolicyEditor : IPropertyValueEditor
{
    #region Fields

    [Import]
    private IComponentCompositionService _compositionService = null;

    [Import]
    private IShellService _shellService = null;

    private IPropertyValueEditorHost _host;

    #endregion

    #region IPropertyValueEditor Members

    public PropertyValueEditorMode Mode
    {
        get
        {
            return PropertyValueEditorMode.Modal;
        }
    }

    /// <summary>
    /// Shows the bucket policy editor dialog.
    /// </summary>
    public void ShowModalUi()
    {
        var view = new BucketPolicyEditorView();
        _compositionService.SatisfyImportsOnce(view);
        
        view.SetParameters((ProjectNodeSelection)Host.PropertyItem.Tag);
        var loResult = _shellService.ShowModalDialog(new ShowDialogParameters
        {
            Dialog = view
        });
        // A null or false dialog result leaves the property value unchanged.
        if (loResult != null && loResult.Value)
            Host.PropertyItem.Value = view.GetParameters().Nodes()[0].BucketPolicy;
    }

    public IPropertyValueEditorHost Host
    {
        get { return _host; }
        set { _host = value; }
    }

    /// <summary>
    /// No drop-down list is offered, because editing happens only in the modal dialog.
    /// </summary>
    public object[] DropDownItems
    {
        get { return null; }
    }
    #endregion
}
