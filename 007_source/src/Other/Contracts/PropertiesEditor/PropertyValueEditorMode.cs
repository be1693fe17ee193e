namespace JalvaDor.Contracts.PropertiesEditor
{
    public enum PropertyValueEditorMode
    {
        Modal,
        DropDown,
        Inline
    }
}
