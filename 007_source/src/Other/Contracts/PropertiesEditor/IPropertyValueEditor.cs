/*
 * Value editor that states its mode, works through a settable host, and offers a modal UI or
 * drop-down items.
 */
namespace JalvaDor.Contracts.PropertyEditor
{
    public interface IPropertyValueEditor
    {
        PropertyValueEditorMode Mode { get; }

        IPropertyValueEditorHost Host { get; set; }

        void ShowModalUi();

        object[] DropDownItems { get; }
    }
}
