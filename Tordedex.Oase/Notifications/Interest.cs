using System;

namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// Calls its action with each note of its type.
	/// </summary>
	public class Interest<TContext> : IInterest<TContext>
	{
		private readonly Action<INotification> _action;

		public object NoteType { get; private set; }

		public Interest(object noteType, Action<INotification> action)
		{
			NoteType = noteType;
			_action = action;
		}

		public void Invoke(INotification note)
		{
			_action(note);
		}
	}
}
