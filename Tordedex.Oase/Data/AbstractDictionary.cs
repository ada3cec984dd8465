/*
 * An empty class: it has only a public parameterless constructor and no members.
 */
namespace Tordedex.Oase.Data {
    public class AbstractDictionary {
        public AbstractDictionary() {
        }
    }
}
