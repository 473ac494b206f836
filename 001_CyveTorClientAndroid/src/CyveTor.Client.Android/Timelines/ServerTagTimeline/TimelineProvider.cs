using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class TimelineProvider : IDisposable
    {
        public TimelineInfo? ServerTagTimeline { get; private set; }

        public TimelineInfo? PhoneCallsTimeline { get; private set; }

        public TimelineInfo? LocationsTimeline { get; private set; }

        public List<TimelineInfo> LocalStoreTimelines { get; } = new List<TimelineInfo>();

        private readonly QueryableLocalStoreTimeline _queryableLocalStoreTimeline;

        private readonly IDisposable? _changeLogDeletedEventDisposable;

        private readonly Subject<TimelineInitializedEvent> _initializedEventSubject = new Subject<TimelineInitializedEvent>();

        public IObservable<TimelineInitializedEvent> Observe(params string[] schemaNames)
        {
            return _initializedEventSubject
                .Where(x => x.TimelineInfo.Schema.Type.Name.IsAnyOf(StringComparer.OrdinalIgnoreCase, schemaNames));
        }

        public TimelineProvider
        (
            QueryableLocalStoreTimeline queryableLocalStoreTimeline,
            IObservable<TimelineDeletedEvent> timelineDeletedEventObservable
        )
        {
            _queryableLocalStoreTimeline = queryableLocalStoreTimeline;
            _changeLogDeletedEventDisposable = timelineDeletedEventObservable
                .SafeSubscribe(timelineDeletedEvent =>
                {
                    var timelineInfo = timelineDeletedEvent.TimelineInfo;
                    if (timelineInfo.Schema.Type.Name == ChangeLogSchemas.Tag.Type.Name)
                    {
                        this.ServerTagTimeline = null;
                        return;
                    }

                    if (timelineInfo.Schema.Type.Name == ChangeLogSchemas.PhoneCalls.Type.Name)
                    {
                        this.PhoneCallsTimeline = null;
                        return;
                    }

                    if (timelineInfo.Schema.Type.Name == ChangeLogSchemas.Locations.Type.Name)
                    {
                        this.LocationsTimeline = null;
                        return;
                    }

                    if (timelineInfo.Schema.Type.Name.IsAnyOfIgnoringCase(_queryableLocalStoreTimeline
                        .GetOwnedSchemas().Select(x => x.Type.Name).ToArray()))
                    {
                        this.LocalStoreTimelines.RemoveAll(x => x.Schema.Type.Name.EqualsIgnoringCase(timelineInfo.Schema.Type.Name));
                    }
                });
        }

        public void Initialize(TimelineInfo timelineInfo)
        {
            switch (timelineInfo.Schema.Type.Name)
            {
                case string name when name == ChangeLogSchemas.Tag.Type.Name:
                    this.ServerTagTimeline = timelineInfo;
                    break;

                case string name when name == ChangeLogSchemas.PhoneCalls.Type.Name:
                    this.PhoneCallsTimeline = timelineInfo;
                    break;

                case string name when name == ChangeLogSchemas.Locations.Type.Name:
                    this.LocationsTimeline = timelineInfo;
                    break;

                case string name when name
                    .IsAnyOfIgnoringCase(_queryableLocalStoreTimeline.GetOwnedSchemas().Select(x => x.Type.Name).ToArray()):

                    this.LocalStoreTimelines
                        .RemoveAll(x => x.Schema.Type.Name.EqualsIgnoringCase(timelineInfo.Schema.Type.Name));

                    this.LocalStoreTimelines.Add(timelineInfo);
                    break;

                default:
                    return;
            }

            _initializedEventSubject.OnNext(new TimelineInitializedEvent(timelineInfo));
        }

        public void Dispose()
        {
            _initializedEventSubject?.Dispose();
            _changeLogDeletedEventDisposable?.Dispose();
        }
    }
}
