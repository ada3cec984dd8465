/*
 * Event data naming the property that changed; the name is fixed at construction and nothing
 * checks it for null.
 */
namespace Tordedex.Library.Data
{
    using System;

    public class PropertyChangedEventArgs : EventArgs
    {
        private readonly String propertyName;

        public PropertyChangedEventArgs(String propertyName)
        {
            this.propertyName = propertyName;
        }

        public virtual String PropertyName
        {
            get { return propertyName; }
        }
    }
}
