namespace JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection
{
    /// <summary>
    /// Edit or create cloud connection UI provider.
    /// </summary>
    public interface IEditOrCreateCloudConnectionUIProvider
    {
        /// <summary>
        /// Shows the UI necessary for editing or creating a cloud connection.
        /// </summary>
        /// <param name="parameters">
        /// Edit or create cloud connection UI parameters.
        /// </param>
        /// <returns>
        /// <c>true</c> if changes has been made; <c>false</c> otherwise.
        /// </returns>
        bool ShowEditOrCreateCloudConnectionUI(EditOrCreateCloudConnectionUIParameters parameters);
    }
}
