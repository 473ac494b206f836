namespace Shared.Storage.Reporting.ActivityReport
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IActivityReportDatabase
    {
        EntityReportDatabase EntityReportDatabase { get; }

        Task<Report> GetReportAsync(string publishKey, CancellationToken cancellationToken);
    }
}
