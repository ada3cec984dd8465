using Tordedex.Library.Data;

namespace Tordedex.Oase.Data {
    /// <summary>
    /// A model updated from a transfer object; it reports the changes of an update as one
    /// ModelChanged event.
    /// </summary>
    public interface IDataModel<TIn, TOut> : INotifyPropertyChanged
        where TIn : ITransferObject, new()
        where TOut : IDataModel<TIn, TOut> {
        event DataModelChangedEventHandler<TOut> ModelChanged;

        IDataModel<TIn, TOut> Clone();

        TIn ValueObject { get; }

        void Update(TIn transferObject);

        void Reset();
    }
}
