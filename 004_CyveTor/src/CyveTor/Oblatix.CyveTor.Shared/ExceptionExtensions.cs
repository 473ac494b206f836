namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.Logging;

    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception that really happened: aggregate and invocation wrappers are taken off,
        /// an aggregate of several exceptions is kept when keepAggregate is set.
        /// </summary>
        public static Exception Unwrap(this Exception exception, bool keepAggregate)
        {
            while (true)
            {
                if (exception is AggregateException aggregate)
                {
                    var inner = aggregate.Flatten().InnerExceptions;
                    if (keepAggregate && inner.Count > 1)
                    {
                        return aggregate;
                    }

                    exception = inner.FirstOrDefault();
                    continue;
                }

                if (exception is TargetInvocationException invocation && invocation.InnerException != null)
                {
                    exception = invocation.InnerException;
                    continue;
                }

                return exception;
            }
        }

        /// <summary>
        /// Whether trying again later may succeed: connection, timeout and I/O failures.
        /// </summary>
        public static bool IsRetryable(this Exception exception)
        {
            return exception is HttpRequestException
                   || exception is WebException
                   || exception is TimeoutException
                   || exception is TaskCanceledException
                   || exception is IOException;
        }

        public static void LogException(this Exception exception)
        {
            ApplicationLog.WriteError(exception);
        }
    }
}
