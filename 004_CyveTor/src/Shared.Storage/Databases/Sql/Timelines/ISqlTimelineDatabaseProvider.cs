namespace Shared.Storage.Databases.Sql.Timelines
{
    using Oblatix.CyveTor.Shared.AppSettings;

    /// <summary>
    /// Where the timeline database is and how its tables are made.
    /// </summary>
    public interface ISqlTimelineDatabaseProvider
    {
        SqlConnectionInfo GetConnectionInfo(IGlobalAppSettingsSnapshot snapshot);

        string CreateTablesSql { get; }
    }
}
