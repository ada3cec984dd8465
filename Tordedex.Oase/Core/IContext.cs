using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Core
{
	/// <summary>
	/// A context, known by its identifier, that sends notifications and listens to them.
	/// </summary>
	public interface IContext<TContext, TIdentifier, TComponent> : IInitializable<TContext, TIdentifier, TComponent>, INotifier<TContext, TIdentifier, TComponent>, INotificationListener<TContext> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		TIdentifier Identifier { get; }
	}
}
