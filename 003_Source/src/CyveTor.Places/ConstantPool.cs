namespace CyveTor.Places
{
    /// <summary>
    /// The engine's tuning constants, by the ids that its code reads them with.
    /// </summary>
    static class ConstantPool
    {
        public static int GetInt32(int id)
        {
            switch (id)
            {
                case 12: return 75; // TimelineService: same-activity threshold and confidence (%) of a still stretch; FixTimelineDataService: metres within which two places are one
                case 13: return 0;  // TimelineService: index of the position interval whose activities are probed
                case 14: return 50; // TimelineService: confidence (%) two neighbouring activities need to be merged as the same
                case 15: return 60; // TimelineService: confidence (%) that keeps a still activity a place, and that makes an activity the same as its neighbour
                default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }

        public static double GetDouble(int id)
        {
            switch (id)
            {
                case 3: return 100;  // FixTimelineDataService: metres of accuracy above which a path point is too vague to fold a path into a place
                case 5: return 30;   // TimelineService: seconds under which an activity is merged into the next one
                case 6: return 15;   // TimelineService: minutes between two fixes that still form one position interval
                case 7: return 7;    // TimelineService: minutes of the default minimal stay on a place, and of the shortest movement kept between two
                case 15: return -1;  // TimelineService: hours from the last event back to where the timeline stops unless a later fix is accurate
                case 16: return 10;  // TimelineService: minutes of the largest gap inside one movement
                case 17: return 20;  // TimelineService: confidence (%) of still that makes a stretch a candidate stay
                case 18: return 50;  // TimelineService: metres a candidate stay may spread
                default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }
    }
}
