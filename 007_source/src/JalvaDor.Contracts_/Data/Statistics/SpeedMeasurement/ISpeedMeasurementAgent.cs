using System;

namespace JalvaDor.Contracts.Data.Statistics.SpeedMeasurement
{
    /// <summary>
    /// Provides facilities for calculating data transition speed.
    /// </summary>
    /// <remarks>
    /// Using this service will take effect of multi-threading that all data getters should be implemented as thread safe.
    /// </remarks>
    public interface ISpeedMeasurementAgent
    {
        /// <summary>
        /// Gets or sets the total data quantity.
        /// </summary>
        long TotalQuantity { get; set; }

        /// <summary>
        /// Gets a value which is equals to <c>true</c> if data is ready to be send; <c>false</c> otherwise.
        /// </summary>
        bool IsDataReady { get; }

        /// <summary>
        /// Probes speed.
        /// </summary>
        /// <param name="currentQuantity">The current data quantity.</param>
        /// <returns>The data transfer speed; <c>null</c> if data is not ready for speed calculation.</returns>
        double? ProbeSpeed(long currentQuantity);

        /// <summary>
        /// Gets or sets the speed autoprobing interval.
        /// </summary>
        TimeSpan AutoprobingInterval { get; set; }

        /// <summary>
        /// Gets or sets the interval between measurement and reporting.
        /// This value ensures that there won't be too much events sent per second.
        /// </summary>
        TimeSpan ReportInterval { get; set; }

        /// <summary>
        /// Starts the autoprober.
        /// </summary>
        /// <param name="getCurrentQuantity">Data quantity getter.</param>
        /// <param name="report">The report method.</param>
        void StartAutoprober(Func<long> getCurrentQuantity, Action<SpeedMeasurementReportData> report);

        /// <summary>
        /// Updates the autoprober.
        /// </summary>
        void UpdateAutoprober();

        /// <summary>
        /// Gets a value which is equals to <c>true</c> if autoprober is currently running; <c>false</c> otherwise.
        /// </summary>
        bool IsAutoproberRunning { get; }

        /// <summary>
        /// Cancels the autoprober.
        /// </summary>
        void CancelAutoprober();
    }
}
