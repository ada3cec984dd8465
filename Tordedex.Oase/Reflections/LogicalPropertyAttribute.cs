using System;

namespace Tordedex.Oase.Reflections
{
	/// <summary>
	/// On a data model's computed property: a change to any of the named source properties is
	/// reported for this property too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class LogicalPropertyAttribute : Attribute
	{
		public string[] SourcePropertyNames { get; private set; }

		public LogicalPropertyAttribute(params string[] sourcePropertyNames)
		{
			SourcePropertyNames = sourcePropertyNames;
		}
	}
}
