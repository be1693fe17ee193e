// Missing from the first commit: written from its implementer (018 TableOperationsUIControl) and its caller (018 TablesWindow).
namespace JalvaDor.Contracts.Tables.UI.Operations
{
    /// <summary>The dialogs of the table operations: creating a table (namespace), creating or editing an entity.</summary>
    public interface ITableOperationsUIControlService
    {
        /// <summary>Asks for a new namespace name; true when the user confirmed (the name is in <see cref="CreateNamespaceUIParameters.NewNamespaceName"/>).</summary>
        bool ShowCreateNamespaceUI(CreateNamespaceUIParameters parameters);

        /// <summary>Edits the properties of <see cref="CreateOrEditEntityUIParameters.Entity"/>; true when the user confirmed a change.</summary>
        bool ShowCreateOrEditEntityUI(CreateOrEditEntityUIParameters parameters);
    }
}
