/*
 * Maps exceptions from networking, authentication, timelines and plugins to what the app should
 * show: the same exception, nothing, a UserFriendlyException with a resource message, or the
 * innermost base exception. Transform runs its checks in a fixed order and uses the predicate
 * extensions below. Most of these look through an AggregateException's first inner exception or
 * walk the InnerException chain. LogExceptionAsCrash writes to the application log and pushes a
 * ManualCrashLogException to an observer resolved from the service locator.
 */
using System;
using System.Net;
using System.Net.Http;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Android.Crashes;
using CyveTor.Client.Android.Properties;
using CyveTor.Client.Android.Providers.Plugins;
using CyveTor.Client.Common.Providers.TimelinePreview;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.Storage.ServerCommunication;
using CyveTor.Plugins.Common;
using CyveTor.Shared.Android.ServiceLocator;

namespace CyveTor.Client.Android.Helpers
{
    public static partial class ExceptionHelper
    {
        /// <summary>
        /// Order decides the result. An ErrorCodeException passes through unchanged, and the
        /// not-yet-synchronized and plugin-not-installed cases yield null even when isCanceled is
        /// true. Cancellation wins over every later check. Null input returns null.
        /// </summary>
        public static Exception Transform(Exception exception, bool isCanceled = false)
        {
            if (exception == null)
                return null;

            if (exception.IsErrorCodeException())
                return exception;

            if (exception.IsTimelineNotYetSynchronizedException())
                return null;

            if (exception.IsPluginNotInstalledException())
                return null;

            // A canceled call gets the default message with no inner exception attached.
            if (isCanceled)
                return new UserFriendlyException(Resources.DefaultErrorMessage);

            if (exception.IsHttpRequestRestrictionException())
                return new UserFriendlyException(Resources.HttpRequestRestrictionExceptionMessage, exception);

            // Uses the innermost exception's own message as the displayed text.
            if (exception.IsServerVersionNotSupportedException())
                return new UserFriendlyException(exception.GetBaseException().Message, exception);

            if (exception.IsBadRequestException())
                return new UserFriendlyException(Resources.BadRequestErrorMessage, exception);

            if (exception.IsUnauthorizedException())
                return new UserFriendlyException(Resources.UnauhorizedErrorMessage, exception);

            if (exception.IsCyveTorAuthenticationUnsupportedException())
                return new UserFriendlyException(Resources.CyveTorAuthenticationUnsupportedExceptionMessage, exception);

            if (exception.IsTimeoutException() || exception.IsConnectionFailure())
                return new UserFriendlyException(Resources.ConnectionFailureMessage, exception);

            // When no earlier check matches, an AggregateException wrapping a WebException with
            // status NameResolutionFailure gives the general message formatted with that status.
            if (exception.IsWebExceptionFailure(out var webException))
                return new UserFriendlyException(string.Format(Resources.GeneralWebExceptionMessage, webException.Status), exception);

            // A MethodAccessException is reported as a crash but still falls through to return the
            // base exception.
            if (exception.IsMethodAccessException())
                LogExceptionAsCrash(exception);

            return exception.GetBaseException();
        }

        public static void LogExceptionAsCrash(Exception exception)
        {
            ApplicationLog.WriteError(exception);
            // Requires an IObserver<ManualCrashLogException> registration in the service locator;
            // the exception is delivered through OnNext.
            ServiceLocator.Current.GetInstance<IObserver<ManualCrashLogException>>().OnNext(new ManualCrashLogException(exception));
        }

        public static bool IsBadRequestException(this Exception ex)
        {
            // True when HasStatusCode matches, or when a WebException in the inner chain carries
            // an HTTP response with this status.
            return HasStatusCode(ex, HttpStatusCode.BadRequest) || ex.Is(HttpStatusCode.BadRequest);
        }

        public static bool IsUnauthorizedException(this Exception ex)
        {
            return HasStatusCode(ex, HttpStatusCode.Unauthorized) || ex.Is(HttpStatusCode.Unauthorized);
        }

        public static bool IsHttpTimeoutException(this Exception ex)
        {
            return HasStatusCode(ex, HttpStatusCode.RequestTimeout) || ex.Is(HttpStatusCode.RequestTimeout);
        }

        public static bool IsCyveTorAuthenticationUnsupportedException(this Exception ex)
        {
            var authenticationException = ex as CyveTorAuthenticationException;

            if (authenticationException == null)
                return false;

            return authenticationException.AuthenticationStatus == CyveTorAuthenticationStatus.UnsupportedAuth;
        }

        public static bool IsConnectionFailure(this Exception ex)
        {
            // Only the first inner exception of an AggregateException is examined; a bare
            // WebException not wrapped in one returns false.
            var innerException = ex is AggregateException ? ((AggregateException)ex).InnerException : null;
            return innerException is WebException webExceptionCode && webExceptionCode.Status == WebExceptionStatus.ConnectFailure;
        }

        public static bool IsWebExceptionFailure(this Exception ex, out WebException webException)
        {
            var innerException = ex is AggregateException ? ((AggregateException)ex).InnerException : null;
            webException = innerException as WebException;
            return webException != null;
        }

        public static bool IsMethodAccessException(this Exception ex)
        {
            var innerException = ex is AggregateException ? ((AggregateException)ex).InnerException : null;
            // Checks the aggregate's first inner exception, then the exception itself, then its
            // direct InnerException, one level only.
            var methodAccessException = innerException as MethodAccessException ?? ex as MethodAccessException;
            return (methodAccessException ?? ex.InnerException as MethodAccessException) != null;
        }

        public static bool IsTrustFailureException(this Exception ex)
        {
            // Only the exception itself is examined; a non-WebException makes the comparison
            // null-versus-status, which is false.
            return (ex as WebException)?.Status == WebExceptionStatus.TrustFailure;
        }

        public static bool IsInvalidRemoteTimelineEnvironmentException(this Exception ex)
        {
            return ex is InvalidRemoteTimelineEnvironmentException;
        }

        public static bool IsHttpRequestRestrictionException(this Exception ex)
        {
            return ex is HttpRequestRestrictionException;
        }

        public static bool IsTimelineNotYetSynchronizedException(this Exception ex)
        {
            return ex is TimelineNotYetSynchronizedException;
        }

        public static bool IsPluginNotInstalledException(this Exception ex)
        {
            // Recurses down the InnerException chain, so a PluginNotInstalledException at any
            // depth counts.
            return (ex as PluginNotInstalledException) != null || (ex.InnerException != null && ex.InnerException.IsPluginNotInstalledException());
        }

        public static bool IsErrorCodeException(this Exception ex)
        {
            return ex is ErrorCodeException;
        }

        private static bool Is(this Exception ex, HttpStatusCode code)
        {
            // Stops at the first WebException found: its response status decides, and deeper inner
            // exceptions are not examined.
            if (ex is WebException webException)
            {
                var response = webException.Response as HttpWebResponse;
                return response != null && response.StatusCode == code;
            }

            return ex.InnerException != null && ex.InnerException.Is(code);
        }
    }
}
