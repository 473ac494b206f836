/*
 * Translates a text activity label into an ActivityType value, with several vehicle labels all
 * mapping to InVehicle.
 */
using System.Runtime.CompilerServices;

namespace CyveTor.Places.Models
{
    public static class ActivityHelper
    {
        public static ActivityType MatchActivityTypeToEnum(string activityType)
        {
            if (activityType != null)
            {
                // Matching is exact and case-sensitive, because a C# switch on a string compares
                // ordinally.
                switch (activityType)
                {
                    case "F" + "i" + "x":
                        return ActivityType.Still;
                    case "T" + "r" + "a" + "i" + "n":
                        return ActivityType.InVehicle;
                    case "B" + "u" + "s":
                        return ActivityType.InVehicle;
                    case "B" + "i" + "k" + "e":
                        return ActivityType.OnBicycle;
                    case "W" + "a" + "l" + "k":
                        return ActivityType.Walking;
                    case "P" + "l" + "a" + "n" + "e":
                        return ActivityType.InVehicle;
                    case "C" + "a" + "b" + "l" + "e" + "C" + "a" + "r":
                        return ActivityType.InVehicle;
                }

            }

            // Null and any label not listed reach this throw, so callers get an exception for
            // unexpected input.
            throw new System.Exception(("U" + "n" + "k" + "n" + "o" + "w" + "n" + " " + "t" + "y" + "p" + "e" + " " + "o" + "f" + " " + "a" + "c" + "t" + "i" + "v" + "i" + "t" + "y"));
        }
    }
}
