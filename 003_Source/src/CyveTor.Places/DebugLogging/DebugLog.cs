/*
 * Declares a static Log entry point that takes a file name, ILog entries and a UTC flag, next to a
 * folder name constant.
 */
using System.Collections.Generic;
using CyveTor.Places.Models;

namespace CyveTor.Places.DebugLogging {
    public class DebugLog {
        private const string FolderPath = "PlacesModule";

        public static void Log(string filename,
                               IEnumerable<ILog> entries,
                               bool useUtcTime)
        { }
    }
}
