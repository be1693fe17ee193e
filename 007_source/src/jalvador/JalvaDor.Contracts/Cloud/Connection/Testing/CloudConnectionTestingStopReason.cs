namespace JalvaDor.Contracts.Cloud.Connection.Testing
{
    /// <summary>
    /// <see cref="ICloudConnectionTestingUIService.ShowConnectionTestingUI(CloudConnectionTestingParameters)"/> stop reason.
    /// </summary>
    public enum CloudConnectionTestingStopReason
    {
        /// <summary>
        /// Testing has been stopped because of a success.
        /// </summary>
        Success,

        /// <summary>
        /// Testing has been stopped because of a failure.
        /// </summary>
        Failure,

        /// <summary>
        /// Testing has been stopped because of a user cancel.
        /// </summary>
        Cancel
    }
}
