/*
 * Holds one activity type with an integer score that the helpers rank, threshold and merge; Clone
 * returns a new instance with both values copied.
 */
namespace CyveTor.Places.Models
{
	public class ProbableActivity
	{
		private ActivityType activityType;
		private int value;

		public ActivityType ActivityType
		{
			get
			{
				return this.activityType;
			}
			set
			{
				activityType = value;
			}
		}

		public int Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public ProbableActivity Clone()
		{
			return new ProbableActivity
			{
				ActivityType = ActivityType,
				Value = Value
			};
		}
	}
}
