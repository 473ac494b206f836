/*
 * Registers the client-state synchronization service and scheduler with Autofac as single
 * instances, so all resolvers share one scheduler and timer.
 */
using Autofac;
using CyveTor.Client.Android.ServerCommunication.ClientState;

class ClientStateModule: Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ClientStateSynchronizationService>().SingleInstance();
        builder.RegisterType<ClientStateSynchronizationScheduler>().SingleInstance();
    }
}
