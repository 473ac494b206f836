/*
 * Turns the changes committed to a timeline into property updates. It takes the last change whose
 * entity type is Activity and uses that activity's end time, in UTC, as the timeline's last update
 * time; the other two update values are always null.
 */
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Reporting.ActivityReport;
using System;
using System.Linq;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;

class ActivityPropertyUpdatesHandler : ICommitingPropertyUpdatesHandler {
    public TimelinePropertyUpdates CreatePropertyUpdates(Timeline timeline, Change[] changes) {
        var lastActivityChange = changes.LastOrDefault(n => n.EntityType == EntityTypes.Activity);
        // With no activity change the time stays null. An earlier activity change is ignored even
        // if it ends later.
        DateTime? locationTimelineLastUpdateTime = lastActivityChange != null
            ? ActivityReportEntityTranslator.CreateActivity(lastActivityChange.ChangeId, lastActivityChange.EntityId, lastActivityChange.NewValues).EndTime.UtcDateTime
            : default(DateTime?);
        return new TimelinePropertyUpdates(locationTimelineLastUpdateTime, default(DateTime?), default(long?));
    }
}
