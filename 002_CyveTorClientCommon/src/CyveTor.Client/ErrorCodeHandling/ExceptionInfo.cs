using System;
using CyveTor.Client.Storage.ServerCommunication;

namespace CyveTor.Client.ErrorCodeHandling
{
    /// <summary>
    /// What is known of an exception: the server's error code, when the server gave one.
    /// </summary>
    public class ExceptionInfo
    {
        private ExceptionInfo(ErrorCodeInfo errorCodeInfo)
        {
            ErrorCodeInfo = errorCodeInfo;
        }

        public ErrorCodeInfo ErrorCodeInfo { get; }

        public static ExceptionInfo Create(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is AggregateException aggregate)
                {
                    current = aggregate.Flatten().InnerExceptions.Count == 1 ? aggregate.Flatten().InnerException : current;
                }

                if (current is ErrorCodeException errorCodeException)
                {
                    return new ExceptionInfo(new ErrorCodeInfo(errorCodeException.ErrorCode));
                }
            }

            return new ExceptionInfo(null);
        }
    }
}
