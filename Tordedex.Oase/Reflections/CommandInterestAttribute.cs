using System;

namespace Tordedex.Oase.Reflections
{
	/// <summary>
	/// On a context class: each note of the type runs a new command of the command type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CommandInterestAttribute : Attribute
	{
		public object NoteType { get; private set; }

		public Type CommandType { get; private set; }

		public CommandInterestAttribute(object noteType, Type commandType)
		{
			NoteType = noteType;
			CommandType = commandType;
		}
	}
}
