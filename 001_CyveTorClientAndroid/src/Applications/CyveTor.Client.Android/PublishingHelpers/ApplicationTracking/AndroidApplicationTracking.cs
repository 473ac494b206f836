using System.Reactive.Linq;
using ActivityRecognitionGoogle;
using Android;
using Android.Annotation;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Autofac;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.PersistentSettings;
using CyveTor.Client.Android;
using CyveTor.Client.Tracker.Activities;
using CyveTor.Client.Tracker.EventTracking;
using CyveTor.Client.Tracker.EventTracking.Publishers;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.EventTracking.Publishers.GeoLocationTracking;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using CyveTor.Client.Tracker.Platforms;
using CyveTor.Client.Tracker.SettingsSections;
using Android.Util;
using CyveTor.Client.App;
using CyveTor.Client.Services;
using CyveTor.Client.Tracker;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public class AndroidApplicationTrackingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AndroidApplicationMonitor>().As<IAndroidApplicationMonitor>().SingleInstance();
            builder.RegisterType<MonitorActiveApplication>().SingleInstance();
        }
    }
     public class ApplicationChangedEvent
    {
        private readonly ActiveApplication _activeApplication;

        public ActiveApplication ActiveApplication => _activeApplication;

        public ApplicationChangedEvent(ActiveApplication activeApplication)
        {
            _activeApplication = activeApplication;
        }
    }
}
