/*
 * Four binders convert location events to DTOs for storage and rebuild events from stored JSON.
 * Each binder reports its event's short type name as SourceType. CreateDto casts the incoming
 * object to that event type and maps it to a DTO. DeserializeDto parses the JSON with
 * Newtonsoft.Json into the DTO and then builds the event from it. The activity binder reads two
 * DTO layouts, while the others copy their fields in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Common.EventDatabase.Locations.Types;
using CyveTor.Client.Common.EventDatabase.Locations.Types.Dto;
using CyveTor.Places.Models;
using Newtonsoft.Json;

internal class ActivityDetectionEventBinder : LocationEventTypeBinder<ActivityDetectionEventDto>
{
    /// <summary>
    /// Uses the class name without its namespace, here "ActivityDetectionEvent".
    /// </summary>
    public override string SourceType { get { return typeof(ActivityDetectionEvent).Name; } }

    public override ILocationEventDatabaseEntry CreateDto(object obj)
    {
        // The cast throws InvalidCastException if obj is some other event type.
        return ToSerializable((ActivityDetectionEvent)obj);
    }

    public override object DeserializeDto(string content)
    {
        return FromSerializable(JsonConvert.DeserializeObject<ActivityDetectionEventDto>(content));
    }

    private ActivityDetectionEventDto ToSerializable(ActivityDetectionEvent ae)
    {
        // Stores each (activity, confidence) tuple as a key/value pair, for example ("walking",
        // 80); the third constructor argument is always null.
        return new ActivityDetectionEventDto(
            ae.UtcTimestamp,
            ae.OriginalProbableActivities.Select(x => new KeyValuePair<string, int>(x.Item1, x.Item2)).ToArray(),
            null);
    }

    private ActivityDetectionEvent FromSerializable(ActivityDetectionEventDto dto)
    {
        Tuple<string, int>[] confidences = null;  
        
        // ProbableActivities takes precedence, and each pair is turned back into a tuple.
        if (dto.ProbableActivities != null)
        {
            confidences = dto.ProbableActivities.Select(x => new Tuple<string, int>(x.Key, x.Value)).ToArray();
        }

        // The fallback applies only when ProbableActivities was null; an empty array is kept as it
        // is, so Confidence is not read. If both are null, Select throws ArgumentNullException.
        if (confidences == null)
        {
            confidences = dto.Confidence.Select(c => new Tuple<string, int>(c.Key, c.Value)).ToArray();
        }

        return new ActivityDetectionEvent(dto.UtcTimestamp, confidences);
    }
}

internal class PositionDetectionEventBinder : LocationEventTypeBinder<PositionDetectionEventDto>
{
    public override string SourceType { get { return typeof(PositionDetectionEvent).Name; } }

    public override ILocationEventDatabaseEntry CreateDto(object obj)
    {
        return ToSerializable((PositionDetectionEvent)obj);
    }

    public override object DeserializeDto(string content)
    {
        return FromSerializable(JsonConvert.DeserializeObject<PositionDetectionEventDto>(content));
    }

    private PositionDetectionEventDto ToSerializable(PositionDetectionEvent pe)
    {
        // Flattens the GeoPoint into separate Lat and Lon fields and copies Accuracy unchanged.
        return new PositionDetectionEventDto(pe.UtcTimestamp, pe.Location.Lat, pe.Location.Lon, pe.Accuracy);
    }

    private PositionDetectionEvent FromSerializable(PositionDetectionEventDto dto)
    {
        // Rebuilds the GeoPoint from the two stored coordinates, the reverse of ToSerializable.
        return new PositionDetectionEvent(dto.UtcTimestamp, new GeoPoint(dto.Lat, dto.Lon), dto.Accuracy);
    }
}

internal class PositionDetectionUnavailableEventBinder : LocationEventTypeBinder<PositionDetectionUnavailableEventDto>
{
    public override string SourceType { get { return typeof(PositionDetectionUnavailableEvent).Name; } }

    public override ILocationEventDatabaseEntry CreateDto(object obj)
    {
        return ToSerializable((PositionDetectionUnavailableEvent)obj);
    }

    public override object DeserializeDto(string content)
    {
        return FromSerializable(JsonConvert.DeserializeObject<PositionDetectionUnavailableEventDto>(content));
    }

    private PositionDetectionUnavailableEventDto ToSerializable(PositionDetectionUnavailableEvent pe)
    {
        // This event carries only its timestamp, so only the timestamp is stored.
        return new PositionDetectionUnavailableEventDto(pe.UtcTimestamp);
    }

    private PositionDetectionUnavailableEvent FromSerializable(PositionDetectionUnavailableEventDto dto)
    {
        return new PositionDetectionUnavailableEvent(dto.UtcTimestamp);
    }
}

internal class TrackingStartedEventBinder : LocationEventTypeBinder<TrackingStartedEventDto>
{
    public override string SourceType { get { return typeof(TrackingStartedEvent).Name; } }

    public override ILocationEventDatabaseEntry CreateDto(object obj)
    {
        return ToSerializable((TrackingStartedEvent)obj);
    }

    public override object DeserializeDto(string content)
    {
        return FromSerializable(JsonConvert.DeserializeObject<TrackingStartedEventDto>(content));
    }

    private TrackingStartedEventDto ToSerializable(TrackingStartedEvent pe)
    {
        // Priority and Interval are copied unchanged, and FromSerializable reads them back in the
        // same order.
        return new TrackingStartedEventDto(pe.UtcTimestamp, pe.Priority, pe.Interval);
    }

    private TrackingStartedEvent FromSerializable(TrackingStartedEventDto dto)
    {
        return new TrackingStartedEvent(dto.UtcTimestamp, dto.Priority, dto.Interval);
    }
}
