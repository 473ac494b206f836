using System;
using System.Net;

namespace CyveTor.Client.Storage.ServerCommunication
{
    /// <summary>
    /// A failure the server explained with an error code.
    /// </summary>
    public class ErrorCodeException : Exception
    {
        public ErrorCodeException(string errorCode, string message, HttpStatusCode statusCode) : base(message ?? errorCode)
        {
            ErrorCode = errorCode;
            StatusCode = statusCode;
        }

        public string ErrorCode { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
