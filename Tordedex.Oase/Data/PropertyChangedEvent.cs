/*
 * Extends PropertyChangedEventArgs so the old and new values travel with the property name. Both
 * values are read-only after construction.
 */
using Tordedex.Library.Data;

namespace Tordedex.Oase.Data {
    public class PropertyChangedEvent : PropertyChangedEventArgs {
        public readonly object NewValue;
        public readonly object OldValue;

        public PropertyChangedEvent(string propertyName, object oldValue, object newValue)
            : base(propertyName) {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
