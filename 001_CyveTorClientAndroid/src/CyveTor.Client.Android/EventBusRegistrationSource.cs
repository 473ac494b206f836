using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Autofac.Builder;
using Autofac.Core;

namespace CyveTor.Client.Android
{
    /// <summary>
    /// The app's event bus: every IObservable&lt;T&gt; and IObserver&lt;T&gt; a constructor asks for is one shared subject per T.
    /// </summary>
    public class EventBusRegistrationSource : IRegistrationSource
    {
        private readonly ConcurrentDictionary<Type, object> _subjects = new ConcurrentDictionary<Type, object>();

        public bool IsAdapterForIndividualComponents => false;

        public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<IComponentRegistration>> registrationAccessor)
        {
            if (!(service is IServiceWithType serviceWithType) || !serviceWithType.ServiceType.IsGenericType)
                yield break;

            var definition = serviceWithType.ServiceType.GetGenericTypeDefinition();
            if (definition != typeof(IObservable<>) && definition != typeof(IObserver<>))
                yield break;

            var eventType = serviceWithType.ServiceType.GetGenericArguments()[0];
            var subjectType = typeof(Subject<>).MakeGenericType(eventType);
            yield return RegistrationBuilder
                .ForDelegate(subjectType, (context, parameters) => _subjects.GetOrAdd(eventType, _ => Activator.CreateInstance(subjectType)))
                .As(typeof(IObservable<>).MakeGenericType(eventType), typeof(IObserver<>).MakeGenericType(eventType))
                .CreateRegistration();
        }
    }
}
