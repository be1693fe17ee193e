namespace JalvaDor.Contracts.Workspace.Encryption
{
    /// <summary>
    /// Provides parameters for the <see cref="IWorkspaceEncryptionService.ConfigurationDialog"/>
    /// </summary>
    public class WorkspaceEncryptionConfigurationParameters
    {
        /// <summary>
        /// Gets or sets the dialog owner.
        /// </summary>
        public object DialogOwner { get; set; }

        /// <summary>
        /// Gets or sets the value which is equals to <c>true</c> if user chose to turn off workspace encryption; <c>false</c> otherwise.
        /// </summary>
        public bool TurnOffEncryption { get; set; }
    }
}
