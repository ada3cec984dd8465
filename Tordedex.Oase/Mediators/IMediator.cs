using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Mediators {
    /// <summary>
    /// A mediator listens to and sends notifications on behalf of its component.
    /// </summary>
    public interface IMediator<TContext, TIdentifier, TComponent>
        : IInitializable<TContext, TIdentifier, TComponent>, INotificationListener<TContext>, INotifier<TContext, TIdentifier, TComponent>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        TComponent Component { get; }

        IMediator<TContext, TIdentifier, TComponent> Initialize(object initSettings);
    }
}
