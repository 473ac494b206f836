using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.StartupServices;

namespace CyveTor.Client.Android
{
    /// <summary>
    /// The startup services in the order they start; each is one instance in the container, resolved when its turn comes.
    /// </summary>
    public class StartupServiceRegistry : IStartupServiceRegistry
    {
        private readonly ContainerBuilder _builder;
        private readonly List<Type> _serviceTypes = new List<Type>();
        private readonly List<IStartupService> _started = new List<IStartupService>();

        public StartupServiceRegistry(ContainerBuilder builder)
        {
            _builder = builder;
        }

        public IStartupServiceRegistry Add<T>() where T : IStartupService
        {
            _builder.RegisterType<T>().AsSelf().SingleInstance();
            _serviceTypes.Add(typeof(T));
            return this;
        }

        public async Task StartAsync(IComponentContext context, CancellationToken cancellationToken)
        {
            foreach (var serviceType in _serviceTypes)
            {
                var service = (IStartupService)context.Resolve(serviceType);
                var result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
                _started.Add(service);
                ApplicationLog.WriteInfo($"Started {serviceType.Name}: {result}");
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            foreach (var service in Enumerable.Reverse(_started.ToArray()))
            {
                try
                {
                    await service.StopAsync(cancellationToken).ConfigureAwait(false);
                    ApplicationLog.WriteInfo($"Stopped {service.GetType().Name}");
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteError(exception);
                }
            }

            _started.Clear();
        }
    }
}
