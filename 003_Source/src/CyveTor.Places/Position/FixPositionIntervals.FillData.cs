using System.Linq;

namespace CyveTor.Places.Position
{
	public static partial class FixPositionIntervals
	{
		/// <summary>
		/// Fills a stay with points at the place where it happened: each point of the interval keeps its time,
		/// but gets the location and accuracy of the given next point, else of the most accurate point around
		/// the interval (leading and trailing), else of the most accurate point in it.
		/// </summary>
		static PositionPoint[] GenerateFillData(PositionInterval interval,
												PositionInterval leadingInterval,
												PositionInterval trailingInterval,
												PositionPoint nextPosition)
		{
			if (interval == null || !interval.HasPoints)
				return new PositionPoint[0];

			var place = nextPosition
						?? new[] { leadingInterval, trailingInterval, interval }
							.Where(context => context != null && context.HasPoints)
							.SelectMany(context => context.Points)
							.OrderBy(position => position.Accuracy)
							.First();

			return interval.Points
				.Select(position => new PositionPoint(position.Timestamp, place.Location, place.Accuracy))
				.ToArray();
		}
	}
}
