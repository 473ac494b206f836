/*
 * Turns an instance into a start or stop event over the same context; the colour comes from the
 * argument, not from the instance's own Color.
 */
using System;

namespace CyveTor.Client.Android.Stopwatch
{
	public static class StopwatchInstanceExtensions
	{
		public static StopwatchStarted Start(this StopwatchInstance stopwatchInstance, string color)
		{
			return new StopwatchStarted(stopwatchInstance.Context, color);
		}

		public static StopwatchEnded Stop(this StopwatchInstance stopwatchInstance, DateTimeOffset now, string color)
		{
			return new StopwatchEnded(stopwatchInstance.Context, now, color);
		}
	}
}
