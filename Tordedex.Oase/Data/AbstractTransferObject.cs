/*
 * Base for transfer objects. SetProperty assigns a backing field and raises PropertyChanged with
 * the old and new values, but only when the default equality comparer says the value differs.
 * Every change is raised at once, because this class has no batching.
 */
using System.Collections.Generic;

using Tordedex.Library.Data;

namespace Tordedex.Oase.Data {
    public abstract class AbstractTransferObject : ITransferObject {
        #region Implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public abstract ITransferObject Clone();

        protected bool SetProperty<T>(string propertyName, ref T backingField, T newValue) {
            // Returns false without raising anything when the value is unchanged.
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;

            var oldValue = backingField;
            backingField = newValue;
            OnPropertyChanged(propertyName, oldValue, newValue);
            return true;
        }

        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEvent(propertyName, oldValue, newValue));
        }
    }
}
