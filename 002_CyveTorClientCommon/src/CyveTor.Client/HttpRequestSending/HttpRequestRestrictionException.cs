using System;

namespace CyveTor.Client.HttpRequestSending
{
    public class HttpRequestRestrictionException : Exception
    {
        public HttpRequestRestrictionException(string message) : base(message)
        {
        }
    }
}
