/*
 * Holds a factory type's record, an identifier that serves as the default instance name plus its
 * type, and a wrapper for one instance.
 */
using System;

namespace Tordedex.Oase.Core
{
	public class FactoryTypeEntry
	{
		public readonly string Identifier;

		public readonly Type Type;

		public FactoryTypeEntry(string identifier, Type type)
		{
			this.Identifier = identifier;
			this.Type = type;
		}
	}

	public class FactoryInstanceEntry
	{
		public readonly object Instance;

		public FactoryInstanceEntry(object instance)
		{
			Instance = instance;
		}
	}
}
