/*
 * Host side of value editing: it holds the property item being edited and shows drop-down, inline
 * and modal UI, with hide calls only for the first two.
 */
namespace JalvaDor.Contracts.PropertyEditor
{
    public interface IPropertyValueEditorHost
    {
        PropertyItem PropertyItem { get; set; }

        void ShowDropDownUi(object[] items);
        void HideDropDownUi();
        void ShowInlineUi(object ui);
        void HideInlineUi();
        void ShowModalUi(object ui);
    }
}
