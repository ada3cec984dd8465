namespace Tordedex.Oase.Notifications
{
	/// <summary>
	/// A note sent through a context. The caller of the library implements it with whatever data
	/// its notes carry.
	/// </summary>
	public interface INotification
	{
		/// <summary>
		/// The note type that interests are keyed by: an enum value or a string.
		/// </summary>
		object Type { get; }
	}
}
