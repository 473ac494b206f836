using System.Runtime.CompilerServices;

namespace CyveTor.Places.Models
{
    public static class ActivityHelper
    {
        public static ActivityType MatchActivityTypeToEnum(string activityType)
        {
            if (activityType != null)
            {
                switch (activityType)
                {
                    case "F" + "i" + "x":
                        return ActivityType.Fix;
                    case "T" + "r" + "a" + "i" + "n":
                        return ActivityType.Train;
                    case "B" + "u" + "s":
                        return ActivityType.Bus;
                    case "B" + "i" + "k" + "e":
                        return ActivityType.Bike;
                    case "W" + "a" + "l" + "k":
                        return ActivityType.Walk;
                    case "P" + "l" + "a" + "n" + "e":
                        return ActivityType.Plane;
                    case "C" + "a" + "b" + "l" + "e" + "C" + "a" + "r":
                        return ActivityType.CableCar;
                }

            }

            throw new System.Exception(("U" + "n" + "k" + "n" + "o" + "w" + "n" + " " + "t" + "y" + "p" + "e" + " " + "o" + "f" + " " + "a" + "c" + "t" + "i" + "v" + "i" + "t" + "y"));
        }
    }
}
