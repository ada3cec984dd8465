/*
 * Contract of a module: an initializable role of a context that holds interests, sends
 * notifications, carries a component and tracks whether it is started.
 */
using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Modules {
    /// <summary>
    /// A module listens to and sends notifications, and can be started and stopped.
    /// </summary>
    public interface IModule<TContext, TIdentifier, TComponent>
        : IInitializable<TContext, TIdentifier, TComponent>, INotificationListener<TContext>, INotifier<TContext, TIdentifier, TComponent>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        event ModuleEventHandler<TContext, TIdentifier, TComponent> Started;
        event ModuleEventHandler<TContext, TIdentifier, TComponent> Stopped;

        bool IsStarted { get; }

        TComponent Component { get; }

        /// <summary>
        /// A non-generic Initialize returning IModule, alongside the generic Initialize&lt;T&gt;
        /// inherited from IInitializable.
        /// </summary>
        IModule<TContext, TIdentifier, TComponent> Initialize(object initSettings);

        void Start();

        void Stop();
    }
}
