/*
 * Declares a property-change event contract and its own handler delegate, separate from
 * System.ComponentModel.
 */
namespace Tordedex.Library.Data
{
    public delegate void PropertyChangedEventHandler (object sender, PropertyChangedEventArgs e);

    public interface INotifyPropertyChanged
    {
        event PropertyChangedEventHandler PropertyChanged;
    }
}
