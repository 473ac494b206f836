/*
 * Autofac module that registers ApplicationIntentMonitor as a single instance, so every component
 * that resolves it, the startup service included, shares one monitor.
 */
using Android.Content;
using Autofac;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Stopwatch;

namespace CyveTor.Client.Android.Monitors
{
    public class ApplicationMonitorModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ApplicationIntentMonitor>().SingleInstance();  
        }
    }
}
