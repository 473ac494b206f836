namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class ClientStateResource
    {
        public ClientEnvironmentResource ClientEnvironment { get; set; }
        public StopwatchStateResource StopwatchState { get; set; }
    }
}
