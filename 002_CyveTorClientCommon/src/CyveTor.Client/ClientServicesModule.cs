using Autofac;
using CyveTor.Client.ErrorCodeHandling;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.Storage.ServerStatus;
using CyveTor.Client.Storage.SslCertificates;
using CyveTor.Client.Storage.Synchronization;
using CyveTor.Client.Synchronization;
using CyveTor.Client.TagCombinations;
using CyveTor.Client.TagCombinations.ServerTagCombinations;

namespace CyveTor.Client
{
    /// <summary>
    /// The client's server communication and synchronization services.
    /// </summary>
    public class ClientServicesModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<HttpRequestSenderCache>().SingleInstance();
            builder.RegisterType<ServerHttpClientFactory>().SingleInstance();
            builder.RegisterType<TimelineSynchronizationFactory>().SingleInstance();
            builder.RegisterType<TimelineSynchronizationService>().SingleInstance();
            builder.RegisterType<ServerSynchronizationService>().SingleInstance();
            builder.RegisterType<ServerStatusCache>().SingleInstance();
            builder.RegisterType<TagCombinationListCache>().SingleInstance();
            builder.RegisterType<ServerTagCombinationListSynchronizationService>().SingleInstance();
            builder.RegisterType<ErrorCodeResourceCache>().SingleInstance();
            builder.RegisterType<SslCertificateExceptionDatabase>().As<ISslCertificateExceptionDatabase>().SingleInstance();
        }
    }
}
