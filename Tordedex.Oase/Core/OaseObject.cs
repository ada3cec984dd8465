/*
 * Gives every object a Guid and a Name. Without a given name, the Name is the full type name, a
 * colon and the Guid.
 */
using System;

namespace Tordedex.Oase.Core
{
	public abstract class OaseObject : IOaseObject, IResettable
	{
		public Guid Guid { get; protected set; }

		public string Name { get; protected set; }

		protected OaseObject()
		{
			Guid = Guid.NewGuid();
			Name = GetType().FullName + ":" + Guid;
		}

		protected OaseObject(string name) : this()
		{
			if (!string.IsNullOrEmpty(name)) Name = name;
		}

		public virtual void Reset()
		{
			// Reset draws a new Guid and rebuilds the default Name, dropping any name given to the
			// constructor.
			Guid = Guid.NewGuid();
			Name = GetType().FullName + ":" + Guid;
		}

		public override string ToString()
		{
			return string.Format("[" + GetType().Name + " Guid={0}, Name={1}]", Guid, Name);
		}
	}
}
