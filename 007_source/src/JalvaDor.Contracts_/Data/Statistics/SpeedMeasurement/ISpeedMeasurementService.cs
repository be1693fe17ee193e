namespace JalvaDor.Contracts.Data.Statistics.SpeedMeasurement
{
    /// <summary>
    /// Provides facilities for calculating data transition speed.
    /// </summary>
    public interface ISpeedMeasurementService
    {
        /// <summary>
        /// Gets the agent associated with particular data transition context.
        /// </summary>
        /// <param name="totalQuantity">
        /// The total quantity. E.g. for single file download it is the file size
        /// in bytes and for multiple file download it is the sum of all files sizes in bytes.
        /// </param>
        /// <returns>The agent associated with particular data transition context.</returns>
        ISpeedMeasurementAgent GetSpeedMeasurementAgent(long totalQuantity);
    }
}
