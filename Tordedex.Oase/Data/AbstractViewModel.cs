/*
 * A transfer object that adds no members and has a protected constructor only.
 */
namespace Tordedex.Oase.Data {
    public abstract class AbstractViewModel : AbstractTransferObject {
        protected AbstractViewModel() { }
    }
}
