// Missing from the first commit: written from its callers.
using System;

namespace JalvaDor.Contracts.Data.Statistics.SpeedMeasurement
{
    /// <summary>What a speed measurement agent's autoprober reports each interval.</summary>
    public class SpeedMeasurementReportData
    {
        public long TotalBytesTransferred { get; set; }
        public long DeltaBytes { get; set; }
        public int? CompletionPercentage { get; set; }
        public double? AverageSpeedBps { get; set; }
        public TimeSpan TimeLeft { get; set; }
    }
}
