/*
 * Defines the movement group keys, each the shared prefix plus a movement name, and maps a key to
 * its display text.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation
{
    public static class LocationMovementKeys
    {
        private const string Base = "CyveTor/";
        public const string Unknown = Base + "Unknown";
        public const string InVehicle = Base + "InVehicle";
        public const string OnBicycle = Base + "OnBicycle";
        public const string OnFoot = Base + "OnFoot";
        public const string Running = Base + "Running";
        public const string Walking = Base + "Walking";

        public static string GetDisplayName(string key)
        {
            var names = new Dictionary<string, string>
                {
                    {Unknown, "Unknown movement"},
                    {InVehicle, "In vehicle"},
                    {OnBicycle, "On bicycle"},
                    {OnFoot, "On foot"},
                    {Running, "Running"},
                    {Walking, "Walking"},
                };
            // The lookup table is rebuilt on every call. A key outside the six constants throws
            // KeyNotFoundException and null throws ArgumentNullException, so "CyveTor/OnFoot"
            // gives "On foot" while "OnFoot" fails.
            return names[key];
        }
    }
}
