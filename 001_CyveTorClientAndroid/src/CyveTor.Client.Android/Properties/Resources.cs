namespace CyveTor.Client.Android.Properties
{
    /// <summary>
    /// The app's resource strings.
    /// </summary>
    public static class Resources
    {
        public const string AppCenterToken = ""; // CrashLogger: the AppCenter app secret, which is not part of the source
        public const string DefaultErrorMessage = "An error occurred."; // ExceptionHelper: a canceled operation
        public const string HttpRequestRestrictionExceptionMessage = "The app may not connect to the server now."; // ExceptionHelper: conditions refuse the request
        public const string BadRequestErrorMessage = "The server could not handle the request."; // ExceptionHelper: HTTP 400
        public const string UnauhorizedErrorMessage = "Wrong username or password."; // ExceptionHelper: HTTP 401
        public const string CyveTorAuthenticationUnsupportedExceptionMessage = "The server asks for a sign-in this app does not support."; // ExceptionHelper
        public const string ConnectionFailureMessage = "Could not connect to the server."; // ExceptionHelper: timeouts and refused connections
        public const string GeneralWebExceptionMessage = "Network error: {0}"; // ExceptionHelper: {0} is the WebExceptionStatus
        public const string Days = "d"; // TimeSpanHelper: unit after the days
        public const string Hours = "h"; // TimeSpanHelper: unit after the hours
        public const string Minutes = "m"; // TimeSpanHelper: unit after the minutes
        public const string Seconds = "s"; // TimeSpanHelper: unit after the seconds
        public const string CouldNotConvertUtcDateTimeToTimestampMessage = "Could not convert the UTC time to a timestamp."; // TimestampHelper
    }
}
