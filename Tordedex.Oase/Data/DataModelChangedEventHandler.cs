/*
 * Handler for ModelChanged, given the sender and its DataModelChangedEvent.
 */
namespace Tordedex.Oase.Data {
    public delegate void DataModelChangedEventHandler<T>(object sender, DataModelChangedEvent<T> e);
}
