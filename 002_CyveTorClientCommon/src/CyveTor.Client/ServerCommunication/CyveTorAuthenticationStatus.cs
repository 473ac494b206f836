namespace CyveTor.Client.Storage.ServerCommunication
{
    public enum CyveTorAuthenticationStatus
    {
        UnsupportedAuth
    }
}
