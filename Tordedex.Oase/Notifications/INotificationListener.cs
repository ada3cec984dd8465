using System.Collections.Generic;

namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// Holds the interests that a notifier registers when the listener is added.
	/// </summary>
	public interface INotificationListener<TContext>
	{
		List<IInterest<TContext>> NotificationListeners { get; }
	}
}
