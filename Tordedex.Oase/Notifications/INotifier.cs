/*
 * Declares how interests are registered by note type and how a note reaches them; Notifier
 * implements it with one instance per context.
 */
using System.Collections.Generic;
using Tordedex.Oase.Core;

namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// Registers interests and sends each note to the interests in its type.
	/// </summary>
	public interface INotifier<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		void Add(IInterest<TContext> listener);

		void Add(List<IInterest<TContext>> listeners);

		/// <summary>
		/// Registers each interest in the listener's NotificationListeners list.
		/// </summary>
		void Add(INotificationListener<TContext> listener);

		void Remove(IInterest<TContext> listener);

		void Remove(List<IInterest<TContext>> listeners);

		void Remove(INotificationListener<TContext> listener);

		/// <summary>
		/// True when GetInterests returns a non-empty array for the type.
		/// </summary>
		bool HasInterests(object noteType);

		IInterest<TContext>[] GetInterests(object noteType);

		void Notify(INotification note);
	}
}
