/*
 * Ways a property value editor can present itself: Modal, DropDown or Inline.
 */
namespace JalvaDor.Contracts.PropertyEditor
{
    public enum PropertyValueEditorMode
    {
        Modal,
        DropDown,
        Inline
    }
}
