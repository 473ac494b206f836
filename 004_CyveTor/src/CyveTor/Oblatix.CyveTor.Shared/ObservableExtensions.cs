namespace Oblatix.CyveTor.Shared
{
    using System;

    using Oblatix.CyveTor.Shared.Logging;

    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes so that an exception thrown by the handler is logged and does not end the subscription.
        /// </summary>
        public static IDisposable SafeSubscribe<T>(this IObservable<T> observable, Action<T> onNext)
        {
            return observable.Subscribe(new SafeObserver<T>(onNext));
        }

        private class SafeObserver<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;

            public SafeObserver(Action<T> onNext)
            {
                _onNext = onNext;
            }

            public void OnNext(T value)
            {
                try
                {
                    _onNext(value);
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteError(exception);
                }
            }

            public void OnError(Exception error) => ApplicationLog.WriteError(error);

            public void OnCompleted()
            {
            }
        }
    }
}
