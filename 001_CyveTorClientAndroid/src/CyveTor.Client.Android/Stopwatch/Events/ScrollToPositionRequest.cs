/*
 * Immutable request to scroll to a position. ScrollToTop builds a new request for position 0 on
 * each access.
 */
namespace CyveTor.Client.Android.Stopwatch.Events
{
    public class ScrollToPositionRequest
    {
        private readonly int _position;

        public int Position
        {
            get { return _position; }
        }

        public ScrollToPositionRequest(int position)
        {
            _position = position;
        }

        public static ScrollToPositionRequest ScrollToTop
        {
            get { return new ScrollToPositionRequest(0); }
        }
    }
}
