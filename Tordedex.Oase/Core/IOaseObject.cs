using System;

namespace Tordedex.Oase.Core
{
	/// <summary>
	/// An object with an identity: a Guid and a name.
	/// </summary>
	public interface IOaseObject
	{
		Guid Guid { get; }

		string Name { get; }
	}
}
