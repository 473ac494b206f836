/// <summary>
/// Strings of the client library, by the ids its code reads them with.
/// </summary>
internal static class StringTable
{
    public static string GetString(int id)
    {
        switch (id)
        {
            case 33600: return "LocationEvent"; // EventStorageConfigurationService: the database whose [DatabaseServiceProvider] registers the location event store
            default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
        }
    }
}
