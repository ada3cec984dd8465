/*
 * Contract for a command. It is initialized with settings, executed with a notification, raises
 * Executed when done and can be reset. It also listens for and sends notifications.
 */
using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Commands
{
	public interface ICommand<TContext, TIdentifier, TComponent> : IInitializable<TContext, TIdentifier, TComponent>, INotificationListener<TContext>, INotifier<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		event ExecutedEventHandler<TContext, TIdentifier, TComponent> Executed;

		bool IsExecuting { get; }

		ICommand<TContext, TIdentifier, TComponent> Initialize(object initSettings);

		void Execute(INotification note);

		void Reset();
	}
}
