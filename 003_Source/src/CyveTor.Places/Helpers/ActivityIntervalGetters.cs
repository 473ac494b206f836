using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places.Helpers
{
  /// <summary>
  /// Getter-style names that FixActivityIntervals uses for the members of the activity models.
  /// </summary>
  public static class ActivityIntervalGetters
  {
    public static System.DateTime GetStart(this ActivityInterval interval) => interval.Start;

    public static System.DateTime GetEnd(this ActivityInterval interval) => interval.End;

    public static ActivityType GetActivityType(this ActivityInterval interval) => interval.ActivityType;

    public static ProbableActivity[] GetProbableActivities(this ActivityInterval interval) => interval.ProbableActivities;

    public static ActivityType GetActivityType(this ProbableActivity probableActivity) => probableActivity.ActivityType;

    public static int GetValue(this ProbableActivity probableActivity) => probableActivity.Value;

    public static PositionInterval ToPositionInterval(this PositionPoint[] points) => PositionInterval.CreateIntervalOrNull(points);

    public static ProbableActivity[] Filter(this ProbableActivity[] probableActivities, System.Func<ProbableActivity, bool> filter)
    {
      return probableActivities.Where(filter).ToArray();
    }
  }
}
