using Autofac;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;

namespace CyveTor.Client.Common.Providers.TimelineSource
{
    /// <summary>
    ///     <para>
    ///         Autofac module which registers services for queryable timelines.
    ///     </para>
    /// </summary>
    public class QueryableTimelineModule : Module
    {
        /// <inheritdoc/>
        protected override void Load(ContainerBuilder builder)
        {
            // One provider instance per container, shared by every consumer that resolves it.
            builder.RegisterType<QueryableTimelinePropertyProvider>().SingleInstance();
            // The global qualifier is needed because the handler lives outside any namespace.
            // Because of As, it resolves only as ICommitingPropertyUpdatesHandler, not as its own
            // type.
            builder.RegisterType<global::ActivityPropertyUpdatesHandler>()
                .As<ICommitingPropertyUpdatesHandler>().SingleInstance();
        }
    }
}
