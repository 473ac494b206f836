using System;

namespace CyveTor.Client.Storage.ServerCommunication
{
    public class CyveTorAuthenticationException : Exception
    {
        public CyveTorAuthenticationException(CyveTorAuthenticationStatus authenticationStatus, string message) : base(message)
        {
            AuthenticationStatus = authenticationStatus;
        }

        public CyveTorAuthenticationStatus AuthenticationStatus { get; }
    }
}
