using System.Collections.Generic;
using Tordedex.Oase.Core;

namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// Keeps the interests of one context by note type, in the order they were added; the same
	/// interest added twice is kept twice.
	/// </summary>
	public class Notifier<TContext, TIdentifier, TComponent> : INotifier<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		/// <summary>
		/// One notifier per context for the lifetime of the process, like the factories.
		/// </summary>
		private static readonly Dictionary<TContext, Notifier<TContext, TIdentifier, TComponent>> InstanceMap = new Dictionary<TContext, Notifier<TContext, TIdentifier, TComponent>>();

		private readonly Dictionary<object, List<IInterest<TContext>>> _interestMap = new Dictionary<object, List<IInterest<TContext>>>();

		public static Notifier<TContext, TIdentifier, TComponent> GetInstance(TContext context)
		{
			if (!InstanceMap.ContainsKey(context)) InstanceMap.Add(context, new Notifier<TContext, TIdentifier, TComponent>());
			return InstanceMap[context];
		}

		protected Notifier()
		{
		}

		public void Add(IInterest<TContext> listener)
		{
			if (!_interestMap.ContainsKey(listener.NoteType)) _interestMap.Add(listener.NoteType, new List<IInterest<TContext>>());
			_interestMap[listener.NoteType].Add(listener);
		}

		public void Add(List<IInterest<TContext>> listeners)
		{
			foreach (var listener in listeners) Add(listener);
		}

		public void Add(INotificationListener<TContext> listener)
		{
			Add(listener.NotificationListeners);
		}

		/// <summary>
		/// Takes out one registration of the interest.
		/// </summary>
		public void Remove(IInterest<TContext> listener)
		{
			if (_interestMap.ContainsKey(listener.NoteType)) _interestMap[listener.NoteType].Remove(listener);
		}

		public void Remove(List<IInterest<TContext>> listeners)
		{
			foreach (var listener in listeners) Remove(listener);
		}

		public void Remove(INotificationListener<TContext> listener)
		{
			Remove(listener.NotificationListeners);
		}

		public bool HasInterests(object noteType)
		{
			return GetInterests(noteType).Length > 0;
		}

		/// <summary>
		/// Returns a copy, empty when nobody listens to the type.
		/// </summary>
		public IInterest<TContext>[] GetInterests(object noteType)
		{
			return _interestMap.ContainsKey(noteType) ? _interestMap[noteType].ToArray() : new IInterest<TContext>[0];
		}

		/// <summary>
		/// Invokes a copy of the interests, so an interest may add or remove interests while it
		/// runs.
		/// </summary>
		public void Notify(INotification note)
		{
			foreach (var interest in GetInterests(note.Type)) interest.Invoke(note);
		}
	}
}
