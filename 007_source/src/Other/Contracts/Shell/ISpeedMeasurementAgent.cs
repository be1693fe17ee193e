/*
 * Speed meter over a settable TotalQuantity. ProbeSpeed takes the current quantity and returns a
 * speed as a double. The autoprober takes one callback that supplies the current quantity and
 * another that receives report data, uses separate probing and reporting intervals, and can be
 * updated, checked or cancelled.
 */
using System;

namespace JalvaDor.Contracts.Shell
{
    public interface ISpeedMeasurementAgent
    {
        TimeSpan AutoprobingInterval { get; set; }

        TimeSpan ReportInterval { get; set; }

        long TotalQuantity { get; set; }

        double ProbeSpeed(long currentQuantity);

        void StartAutoprober(Func<long> getCurrentQuantityFunc, Action<SpeedMeasurementReportData> reportFunc);
        void UpdateAutoprober();
        Boolean IsAutoproberRunning { get; }
        void CancelAutoprober();
    }
}
