using Android;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Content;

internal static class PermissionUtility
{
    public static bool ReadPhoneStatePermissionGranted() => IsGranted(Manifest.Permission.ReadPhoneState);

    public static bool GetCoarseLocationPermissionGranted() => IsGranted(Manifest.Permission.AccessCoarseLocation);

    public static bool GetFineLocationPermissionGranted() => IsGranted(Manifest.Permission.AccessFineLocation);

    private static bool IsGranted(string permission)
    {
        return ContextCompat.CheckSelfPermission(Application.Context, permission) == Permission.Granted;
    }
}
