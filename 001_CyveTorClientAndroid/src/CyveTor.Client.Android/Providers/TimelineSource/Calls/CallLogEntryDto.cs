using Android.Provider;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
    /// <summary>
    /// Holds the same fields as CallLogEntry, with the start kept as a raw long instead of a
    /// DateTime. The constructor stores its arguments without checks.
    /// </summary>
    public class CallLogEntryDto
    {
        public string Number { get; private set; }

        public string NormalizedNumber { get; private set; }

        public string ContactName { get; private set; }

        public int Duration { get; private set; }

        public CallType Type { get; private set; }

        public long StartTimestamp { get; private set; }

        public CallLogEntryDto(string number, string normalizedNumber, string contactName, int duration, CallType type, long startTimestamp)
        {
            Number = number;
            NormalizedNumber = normalizedNumber;
            ContactName = contactName;
            Duration = duration;
            Type = type;
            StartTimestamp = startTimestamp;
        }
    }
}
