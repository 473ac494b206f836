/*
 * Turns Google Play Services location and activity broadcasts into app events and pushes them to
 * observers taken from the service locator. OnReceive picks a branch by intent action. The
 * position branch sends one event per reported location, then a separate event when the intent
 * says location is unavailable. The activity branch sends a single event holding every probable
 * activity as a (name, confidence) pair. Each extracted Google result object is disposed in a
 * finally block once its events are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Location;
using CyveTor.Places.Models;
using CyveTor.Client.Android.Notifications.SystemNotifications;
using CyveTor.Shared.Android.ServiceLocator;

namespace CyveTor.Client.Android.LocationTracking
{
    [BroadcastReceiver]
    public class DetectionEventIntentHandlerService : BroadcastReceiver
    {
        /// <summary>
        /// OnReceive switches on these two action strings; the long-named constants below have the
        /// same values, so intents built with either name reach the same case.
        /// </summary>
        public const string PositionDetectionIntent = "com.oblatix.cyvetor.positionDetection";
        public const string ActivityDetectionIntent = "com.oblatix.cyvetor.activityDetection";
        public const string System_LocationTracking_DetectionEventSource_GoogleServices_LocationUpdate_Action = PositionDetectionIntent;
        public const int System_LocationTracking_DetectionEventSource_GoogleServices_LocationUpdate_RequestCode = SystemNotificationBuilder.PendingIntentIds.PositionDetection;
        public const string System_LocationTracking_DetectionEventSource_GoogleServices_DetectedActivityUpdate_Action = ActivityDetectionIntent;
        public const int System_LocationTracking_DetectionEventSource_GoogleServices_DetectedActivityUpdate_RequestCode = SystemNotificationBuilder.PendingIntentIds.ActivityDetection;

        /// <summary>
        /// All three observers are set once in the constructor and cleared in Dispose.
        /// </summary>
        private IObserver<PositionDetectionEvent> positionDetectionEventObserver;
        private IObserver<PositionDetectionUnavailableEvent> positionDetectionUnavailableEventObserver;
        private IObserver<ActivityDetectionEvent> activityDetectionEventObserver;

        /// <summary>
        /// Android creates manifest receivers through the parameterless constructor, so the
        /// observers come from ServiceLocator.Current rather than being passed in; the locator must
        /// be set up before the first broadcast arrives.
        /// </summary>
        public DetectionEventIntentHandlerService()
        {
            positionDetectionEventObserver =
                ServiceLocator.Current.GetInstance<IObserver<PositionDetectionEvent>>();
            
            positionDetectionUnavailableEventObserver =
                ServiceLocator.Current.GetInstance<IObserver<PositionDetectionUnavailableEvent>>();
            
            activityDetectionEventObserver =
                ServiceLocator.Current.GetInstance<IObserver<ActivityDetectionEvent>>();
        }

        /// <summary>
        /// Used as the Select selector in OnReceive; for example, OnFoot with confidence 80 becomes
        /// ("Walking", 80).
        /// </summary>
        private Tuple<string, int> GetConfidence(DetectedActivity detectedActivity)
        {
            return new Tuple<string, int>(GetActivityType(detectedActivity.Type).ToString(), detectedActivity.Confidence);
        }

        /// <summary>
        /// OnFoot and Walking both map to Walking, and any code not listed falls through to
        /// Unknown.
        /// </summary>
        private static ActivityType GetActivityType(int googleActivityType)
        {
            switch (googleActivityType)
            {
                case DetectedActivity.InVehicle: return ActivityType.InVehicle;
                case DetectedActivity.OnBicycle: return ActivityType.OnBicycle;
                case DetectedActivity.OnFoot:
                case DetectedActivity.Walking: return ActivityType.Walking;
                case DetectedActivity.Running: return ActivityType.Running;
                case DetectedActivity.Still: return ActivityType.Still;
                case DetectedActivity.Tilting: return ActivityType.Tilting;
                default: return ActivityType.Unknown;
            }
        }

        /// <summary>
        /// Drops the observer references before the base class disposes the Java peer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            positionDetectionEventObserver = null;
            positionDetectionUnavailableEventObserver = null;
            activityDetectionEventObserver = null;
            base.Dispose(disposing);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // Actions other than the two constants are ignored, as there is no default case.
            switch (intent.Action)
            {
                case PositionDetectionIntent:
                    // ExtractResult gives null when the intent carries no location result; the
                    // null checks below then turn that into an empty sequence, so no position
                    // event is sent.
                    LocationResult locationResult = LocationResult.ExtractResult(intent);
                    try
                    {
                        IEnumerable<global::Android.Locations.Location> locations =
                            locationResult != null ? locationResult.Locations : null;
                        foreach (global::Android.Locations.Location location in locations ?? Enumerable.Empty<global::Android.Locations.Location>())
                        {
                            // Sends one event per location, in delivery order, with the fix's
                            // Unix-millisecond timestamp converted by FromUnixMilliseconds and
                            // accuracy in metres as reported by Android.
                            positionDetectionEventObserver.OnNext(new PositionDetectionEvent(
                                location.Time.FromUnixMilliseconds(),
                                new GeoPoint(location.Latitude, location.Longitude),
                                location.Accuracy));
                        }
                    }
                    finally
                    {
                        // Runs in finally so the Java wrapper is released even if an observer
                        // throws.
                        locationResult?.Dispose();
                    }
                                
                    // Availability is read separately from the locations, because one intent may
                    // carry both, only one, or neither.
                    LocationAvailability locationAvailability = LocationAvailability.ExtractLocationAvailability(intent);

                    try
                    {
                        // Only an explicit "not available" report raises an event, stamped with
                        // the receive time; a missing availability extra sends nothing.
                        if (locationAvailability != null && !locationAvailability.IsLocationAvailable)
                        {
                            positionDetectionUnavailableEventObserver.OnNext(new PositionDetectionUnavailableEvent(DateTime.UtcNow));
                        }
                    }
                    finally
                    {
                        locationAvailability?.Dispose();
                    }
                    
                    break;
                case ActivityDetectionIntent:                    
                    ActivityRecognitionResult activityResult = ActivityRecognitionResult.ExtractResult(intent);

                    try
                    {
                        // All probable activities go into one event with the result's own
                        // timestamp.
                        activityDetectionEventObserver.OnNext(new ActivityDetectionEvent(
                            activityResult.Time.FromUnixMilliseconds(),
                            activityResult.ProbableActivities.Select(GetConfidence).ToArray()));
                    }
                    finally
                    {
                        activityResult?.Dispose();
                    }
                                    
                    break;
            }
        }
    }
}
