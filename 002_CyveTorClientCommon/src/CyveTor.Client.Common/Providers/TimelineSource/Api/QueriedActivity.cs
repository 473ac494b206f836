namespace CyveTor.Client.Common.Providers.TimelineSource
{
    /// <summary>
    ///     <para>
    ///         Instance of this class represents one activity in CyveTor.
    ///     </para>
    /// </summary>
    public class QueriedActivity
    {
        /// <summary>
        ///     Friendly display name of activity.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        ///     <para>
        ///         Unique identifier of activity.
        ///     </para>
        /// </summary>
        public QueriedActivityIdentifier Identifier { get; private set; }

        /// <summary>
        ///     <para>
        ///         Specifies whether activity is still ongoing.
        ///     </para>
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        ///     <para>
        ///         First time activity has been occured in specified time range.
        ///     </para>
        ///     <para>
        ///         This value is always in UTC time zone.
        ///     </para>
        /// </summary>
        public System.DateTime StartUtcTime { get; private set; }

        /// <summary>
        ///     <para>
        ///         Last time activity has been occured (or still occuring) in specified time range.
        ///     </para>
        ///     <para>
        ///         This value is always in UTC time zone.
        ///     </para>
        /// </summary>
        public System.DateTime EndUtcTime { get; private set; }

        /// <summary>
        ///     Create new instance of queried activity.
        /// </summary>
        /// <param name="displayName">
        ///     Friendly display name of activity.
        /// </param>
        /// <param name="identifier">
        ///     <para>
        ///         Unique identifier of activity.
        ///     </para>
        /// </param>
        /// <param name="isActive">
        ///     <para>
        ///         Specifies whether activity is still ongoing.
        ///     </para>
        /// </param>
        /// <param name="startUtcTime">
        ///     <para>
        ///         First time activity has been occured in specified time range.
        ///     </para>
        ///     <para>
        ///         This value should always defined in UTC time zone.
        ///     </para>
        /// </param>
        /// <param name="endUtcTime">
        ///     <para>
        ///         Last time activity has been occured (or still occuring) in specified time range.
        ///     </para>
        ///     <para>
        ///         This value should always defined in UTC time zone.
        ///     </para>
        /// </param>
        public QueriedActivity(string displayName, QueriedActivityIdentifier identifier, bool isActive,
            System.DateTime startUtcTime, System.DateTime endUtcTime)
        {
            // Values are stored as given, with no null checks and no check that start precedes
            // end. DateTime.Kind is neither checked nor converted, so the UTC guarantee on
            // StartUtcTime and EndUtcTime holds only if callers pass UTC values.
            DisplayName = displayName;
            // The identifier is stored by reference, so instances built from the same identifier
            // share one object. Its own DisplayName is kept apart from this DisplayName, and
            // nothing here keeps the two equal.
            Identifier = identifier;
            IsActive = isActive;
            // The setters are private, so these values change only inside this class and only this
            // constructor sets them.
            StartUtcTime = startUtcTime;
            EndUtcTime = endUtcTime;
        }
    }
}
