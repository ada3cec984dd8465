/*
 * Context identifiers; AbstractContext accepts only Enum identifiers like these.
 */
namespace Tordedex.Oase.Core
{
	public enum ContextIdentifier
	{
		System = -100, Main = 0, First, Second, Third, Fifth, Sixth, Seventh, Eighth, Ninth, Tenth
	}
}
