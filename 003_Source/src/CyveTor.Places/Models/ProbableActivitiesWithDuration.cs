/*
 * Pairs probable activities with the time span they cover, so the merge helpers can weight each
 * set by its duration; both values are fixed at construction.
 */
namespace CyveTor.Places.Models
{
	public class ProbableActivitiesWithDuration
	{
		private readonly ProbableActivity[] probableActivities;
		private readonly System.TimeSpan duration;

		public ProbableActivity[] ProbableActivities => probableActivities;

		public System.TimeSpan Duration => duration;

		public ProbableActivitiesWithDuration(ProbableActivity[] probableActivities, System.TimeSpan duration)
		{
			this.probableActivities = probableActivities;
			this.duration = duration;
		}
	}
}
