/*
 * An empty interface that the coding-conventions example class implements.
 */
namespace Tordedex.Oase.NamespaceDefinition
{
	public interface ICodingConventionsExampleInterface { }
}
