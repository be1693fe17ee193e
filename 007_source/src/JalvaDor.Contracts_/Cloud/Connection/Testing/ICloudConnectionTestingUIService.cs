namespace JalvaDor.Contracts.Cloud.Connection.Testing
{
    /// <summary>
    /// Provides cloud connection testing dialogs.
    /// </summary>
    public interface ICloudConnectionTestingUIService
    {
        /// <summary>
        /// Shows the cloud connection testing window.
        /// Returns the reason why the testing has been stopped.
        /// </summary>
        /// <param name="parameters">Context for connection testing.</param>
        /// <returns>Testing stop reason.</returns>
        CloudConnectionTestingResult ShowConnectionTestingUI(CloudConnectionTestingParameters parameters);
    }
}
