using System;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Core.Extensions
{
	/// <summary>
	/// Whether a stretch of positions or activities is a movement or a stay.
	/// </summary>
	public static class MovementExtensions
	{
		/// <summary>
		/// Moving when the track leaves the accuracy of its start faster than standing; not moving when it stays
		/// within it for at least minDuration; unknown when it stays within it for a shorter time.
		/// </summary>
		public static MovingInHorizontal IsMovingInHorizontal(this PositionInterval interval, TimeSpan minDuration)
		{
			if (interval.DistanceStartToEnd > 0 && interval.Speed.IsStill() == StillState.False)
				return MovingInHorizontal.True;

			return interval.Duration < minDuration ? MovingInHorizontal.Unknown : MovingInHorizontal.False;
		}

		/// <summary>
		/// Still below the slowest walking speed (km/h) that PositionIntervalHelper accepts.
		/// </summary>
		public static StillState IsStill(this double speedInKilometersPerHour)
		{
			if (double.IsNaN(speedInKilometersPerHour))
				return StillState.Unknown;

			return speedInKilometersPerHour < 1 ? StillState.True : StillState.False;
		}

		public static StillState IsStill(this ActivityInterval activity)
		{
			return activity.ProbableActivities.IsStill();
		}

		public static StillState IsStill(this ProbableActivity[] probableActivities)
		{
			if (probableActivities == null || !probableActivities.Any())
				return StillState.Unknown;

			return probableActivities.MostProbableActivityType() == ActivityType.Still ? StillState.True : StillState.False;
		}
	}
}
