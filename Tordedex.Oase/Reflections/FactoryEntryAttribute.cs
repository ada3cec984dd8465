using System;

namespace Tordedex.Oase.Reflections
{
	/// <summary>
	/// Binds a module, mediator or proxy type to the factories of the context class it is put on.
	/// Identifier is the default instance name, the type's full name unless one is given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class FactoryEntryAttribute : Attribute
	{
		public Type Type { get; private set; }

		public string Identifier { get; private set; }

		public FactoryEntryAttribute(Type type) : this(type, type.FullName)
		{
		}

		public FactoryEntryAttribute(Type type, string identifier)
		{
			Type = type;
			Identifier = identifier;
		}
	}
}
