namespace Shared.Storage.Reporting
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Reporting.ActivityReport;

    public static class ReportNames
    {
        public static string Get<TGenerator>() => typeof(TGenerator).Name;
    }

    public class ReportService
    {
        private readonly ActivityReportGenerator _activityReportGenerator;

        public ReportService(ActivityReportGenerator activityReportGenerator)
        {
            _activityReportGenerator = activityReportGenerator;
        }

        /// <summary>
        /// Waits until the report of the timeline has caught up with the change at position; null when it has not
        /// within the timeout.
        /// </summary>
        public async Task<Report> WaitForReportAsync(string reportName, string publishKey, long position, TimeSpan timeout, CancellationToken cancellationToken)
        {
            if (reportName != ReportNames.Get<ActivityReportGenerator>())
            {
                throw new ArgumentException("Unknown report " + reportName, nameof(reportName));
            }

            var waited = Stopwatch.StartNew();
            while (true)
            {
                var report = await _activityReportGenerator.GetReportAsync(publishKey, cancellationToken).ConfigureAwait(false);
                if (report != null && report.SubscriptionPosition >= position)
                {
                    return report;
                }

                if (waited.Elapsed >= timeout)
                {
                    return null;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(20), cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
