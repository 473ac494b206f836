// Stand-in for Android.Views.ScreenState.
namespace Android.Views
{
    public enum ScreenState
    {
        Off = 0,
        On = 1
    }
}
