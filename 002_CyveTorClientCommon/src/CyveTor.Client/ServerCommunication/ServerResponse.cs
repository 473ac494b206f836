namespace CyveTor.Client.ServerCommunication
{
    public class ServerResponse<T>
    {
        public ServerResponse(T resource)
        {
            Resource = resource;
        }

        public T Resource { get; }
    }
}
