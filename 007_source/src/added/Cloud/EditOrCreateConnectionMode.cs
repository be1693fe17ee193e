// Missing from the first commit: written from its callers (the connection dialogs' UI providers).
namespace JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection
{
    /// <summary>Whether a connection dialog creates a new connection or edits an existing one.</summary>
    public enum EditOrCreateConnectionMode
    {
        Create,
        Edit
    }
}
