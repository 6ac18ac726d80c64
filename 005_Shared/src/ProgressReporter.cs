/*
 * Converts raw progress amounts into percentages of a fixed total and passes each result, wrapped
 * in a report, to a callback run synchronously on the given dispatcher's thread. Complete passes
 * an empty message with zero progress instead.
 */
using System;
using System.Windows.Threading;

namespace Shared
{
    public class ProgressReporter
    {
        private ProgressReport _currentProgressReport;
        private readonly Action<ProgressReport> _onProgressChanged;
        private readonly Dispatcher _dispatcher;

        public double Total { get; set; }

        public ProgressReporter(double total, Dispatcher dispatcher, Action<ProgressReport> onProgressChanged)
        {
            Total = total;
            _onProgressChanged = onProgressChanged;
            _dispatcher = dispatcher;
        }

        public void Report(string message, double progress)
        {
            _currentProgressReport = new ProgressReport(message, progress);
            // Scales the raw amount against Total, e.g. 30 of 120 gives 25.
            _currentProgressReport.Progress = 100 * (_currentProgressReport.Progress / Total);

            // Invoke blocks the caller until the callback returns.
            _dispatcher.Invoke(() =>
            {
                _onProgressChanged(_currentProgressReport);
            });
        }

        public void Complete()
        {
            _dispatcher.Invoke(() =>
            {
                _onProgressChanged(new ProgressReport(string.Empty, 0));
            });
        }
    }
}
