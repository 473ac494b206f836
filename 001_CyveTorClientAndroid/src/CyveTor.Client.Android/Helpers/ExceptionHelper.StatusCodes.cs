using System;
using System.Net;
using System.Net.Http;

namespace CyveTor.Client.Android.Helpers
{
    public static partial class ExceptionHelper
    {
        /// <summary>
        /// The exception, or one inside it, is a failed HTTP request with that status.
        /// </summary>
        public static bool HasStatusCode(Exception ex, HttpStatusCode statusCode)
        {
            for (var current = ex; current != null; current = current.InnerException)
            {
                if (current is HttpRequestException httpRequestException && httpRequestException.StatusCode == statusCode)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The request timed out: HttpClient cancels it with a TimeoutException inside, or the server says so.
        /// </summary>
        public static bool IsTimeoutException(this Exception ex)
        {
            return ex is TimeoutException || ex.InnerException is TimeoutException || ex.IsHttpTimeoutException();
        }

        /// <summary>
        /// The server does not support the version of the request.
        /// </summary>
        public static bool IsServerVersionNotSupportedException(this Exception ex)
        {
            return HasStatusCode(ex, HttpStatusCode.HttpVersionNotSupported);
        }
    }
}
