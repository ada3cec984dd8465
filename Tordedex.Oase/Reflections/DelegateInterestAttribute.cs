using System;

namespace Tordedex.Oase.Reflections
{
	/// <summary>
	/// On an instance method void M(INotification note), public or not: each note of the type calls
	/// the method on its listener.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class DelegateInterestAttribute : Attribute
	{
		public object NoteType { get; private set; }

		public DelegateInterestAttribute(object noteType)
		{
			NoteType = noteType;
		}
	}
}
