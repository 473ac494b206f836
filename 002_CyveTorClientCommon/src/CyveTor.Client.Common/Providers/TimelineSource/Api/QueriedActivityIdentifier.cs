namespace CyveTor.Client.Common.Providers.TimelineSource
{
    /// <summary>
    ///     <para>
    ///         Instance of this class represents unique identifier of one <see cref="QueriedActivity"/>.
    ///     </para>
    /// </summary>
    public class QueriedActivityIdentifier
    {
        /// <summary>
        ///     <para>
        ///         Unique key of activity.
        ///     </para>
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        ///     <para>
        ///         Friendly display name of activity.
        ///     </para>
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        ///     <para>
        ///         Create activity identifier.
        ///     </para>
        /// </summary>
        /// <param name="key">
        ///     Unique key of activity.
        /// </param>
        /// <param name="displayName">
        ///     Display name of activity.
        /// </param>
        public QueriedActivityIdentifier(string key, string displayName)
        {
            // Key and display name are stored unchanged, so null or empty values are accepted.
            // Nothing here enforces that Key is unique; that is up to whoever creates identifiers.
            Key = key;
            DisplayName = displayName;
        }
    }
}
