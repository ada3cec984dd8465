/*
 * Event arguments carrying a model and the list of property entries that changed on it.
 */
using System;
using System.Collections.Generic;

namespace Tordedex.Oase.Data {
    public class DataModelChangedEvent<T> : EventArgs {
        public readonly List<ChangedPropertyEntry> ChangedProperties;
        private readonly T _model;

        /// <value>The Model the event is being raised for</value>
        public T Model {
            get { return _model; }
        }

        public DataModelChangedEvent(object model, List<ChangedPropertyEntry> changedProperties) {
            // The model arrives as object and is cast to T, so a model that is not a T throws
            // InvalidCastException here.
            _model = (T) model;
            ChangedProperties = changedProperties;
        }
    }
}
