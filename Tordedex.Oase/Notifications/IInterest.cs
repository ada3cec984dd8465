namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// An interest in one note type.
	/// </summary>
	public interface IInterest<TContext>
	{
		object NoteType { get; }

		void Invoke(INotification note);
	}
}
