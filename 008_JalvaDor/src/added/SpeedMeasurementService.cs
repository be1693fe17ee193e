// Missing from the first commit: ISpeedMeasurementService, imported by five parts and exported by none.
// An agent measures the transfer speed over a sliding window of recent samples and, when asked, reports it on a timer.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;

namespace Services
{
    [Export(typeof(ISpeedMeasurementService))]
    internal sealed class SpeedMeasurementService : ISpeedMeasurementService
    {
        public ISpeedMeasurementAgent GetSpeedMeasurementAgent(long totalQuantity) => new SpeedMeasurementAgent { TotalQuantity = totalQuantity };
    }

    internal sealed class SpeedMeasurementAgent : ISpeedMeasurementAgent
    {
        static readonly TimeSpan Window = TimeSpan.FromSeconds(5);
        readonly object _syncRoot = new object();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Queue<KeyValuePair<TimeSpan, long>> _samples = new Queue<KeyValuePair<TimeSpan, long>>();
        Timer _timer;
        Func<long> _getCurrentQuantity;
        Action<SpeedMeasurementReportData> _report;
        long _lastQuantity;
        TimeSpan _lastReport = TimeSpan.MinValue;

        public long TotalQuantity { get; set; }
        public TimeSpan AutoprobingInterval { get; set; } = TimeSpan.FromMilliseconds(500);
        public TimeSpan ReportInterval { get; set; } = TimeSpan.FromSeconds(1);

        public bool IsDataReady { get { lock (_syncRoot) return _samples.Count > 1; } }

        /// <summary>Bytes per second over the recent window; null until two samples are in.</summary>
        public double? ProbeSpeed(long currentQuantity)
        {
            lock (_syncRoot)
            {
                var now = _clock.Elapsed;
                _samples.Enqueue(new KeyValuePair<TimeSpan, long>(now, currentQuantity));
                while (_samples.Count > 2 && now - _samples.Peek().Key > Window) _samples.Dequeue();
                var first = _samples.Peek();
                var seconds = (now - first.Key).TotalSeconds;
                if (_samples.Count < 2 || seconds <= 0) return null;
                return Math.Max(0, (currentQuantity - first.Value) / seconds);
            }
        }

        public bool IsAutoproberRunning { get { lock (_syncRoot) return _timer != null; } }

        public void StartAutoprober(Func<long> getCurrentQuantity, Action<SpeedMeasurementReportData> report)
        {
            lock (_syncRoot)
            {
                _getCurrentQuantity = getCurrentQuantity ?? throw new ArgumentNullException(nameof(getCurrentQuantity));
                _report = report;
                _timer?.Dispose();
                _timer = new Timer(_ => Probe(), null, AutoprobingInterval, AutoprobingInterval);
            }
        }

        public void UpdateAutoprober() => Probe();

        public void CancelAutoprober()
        {
            lock (_syncRoot) { _timer?.Dispose(); _timer = null; }
        }

        void Probe()
        {
            Func<long> get; Action<SpeedMeasurementReportData> report;
            lock (_syncRoot) { get = _getCurrentQuantity; report = _report; }
            if (get == null) return;

            long current = get();
            double? speed = ProbeSpeed(current);
            SpeedMeasurementReportData data;
            lock (_syncRoot)
            {
                var now = _clock.Elapsed;
                if (_lastReport != TimeSpan.MinValue && now - _lastReport < ReportInterval) return;
                _lastReport = now;
                long total = TotalQuantity;
                data = new SpeedMeasurementReportData
                {
                    TotalBytesTransferred = current,
                    DeltaBytes = current - _lastQuantity,
                    CompletionPercentage = total > 0 ? (int?)Math.Min(100, current * 100 / total) : null,
                    AverageSpeedBps = speed,
                    TimeLeft = speed > 0 && total > current ? TimeSpan.FromSeconds((total - current) / speed.Value) : TimeSpan.Zero
                };
                _lastQuantity = current;
            }
            report?.Invoke(data);
        }
    }
}
