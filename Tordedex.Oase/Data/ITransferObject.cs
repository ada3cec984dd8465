using Tordedex.Library.Data;

namespace Tordedex.Oase.Data {
    /// <summary>
    /// A plain value carrier that reports its property changes.
    /// </summary>
    public interface ITransferObject : INotifyPropertyChanged {
        ITransferObject Clone();
    }
}
