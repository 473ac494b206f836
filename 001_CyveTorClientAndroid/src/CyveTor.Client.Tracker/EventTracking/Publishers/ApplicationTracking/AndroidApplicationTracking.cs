using System.Reactive.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Autofac;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Android;
using CyveTor.Client.Tracker.EventTracking;
using CyveTor.Client.Tracker.EventTracking.Publishers;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using Android.Util;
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
