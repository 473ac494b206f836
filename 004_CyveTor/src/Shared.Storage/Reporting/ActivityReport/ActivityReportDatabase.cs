namespace Shared.Storage.Reporting.ActivityReport
{
    using System.Threading;
    using System.Threading.Tasks;

    public class ActivityReportDatabase : IActivityReportDatabase
    {
        private readonly ActivityReportGenerator _generator;

        public ActivityReportDatabase(ActivityReportGenerator generator, EntityReportDatabase entityReportDatabase)
        {
            _generator = generator;
            EntityReportDatabase = entityReportDatabase;
        }

        public EntityReportDatabase EntityReportDatabase { get; }

        public Task<Report> GetReportAsync(string publishKey, CancellationToken cancellationToken) => _generator.GetReportAsync(publishKey, cancellationToken);
    }
}
