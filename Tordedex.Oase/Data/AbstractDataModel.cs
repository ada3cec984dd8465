/*
 * Holds a transfer object as ValueObject and reports property changes in one of two ways: at once
 * through PropertyChanged, or, while IsChangeLoggingEnabled is true, merged into a pending list
 * that is later raised as one ModelChanged event. Subclasses write their properties through
 * SetProperty. SetProperty skips equal values, saves the values of properties that logically
 * depend on the one being set, assigns the new value, and then reports the source property and
 * each dependent. Update(TIn) is the batching entry point, and the dependency map is loaded by a
 * constructor that finds it still null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Tordedex.Library.Data;
using Tordedex.Oase.Core;
using Tordedex.Oase.Reflections;

// ReSharper disable once CheckNamespace
namespace Tordedex.Oase.Data {
		public abstract class AbstractDataModel<TIn, TOut, TContext, TIdentifier, TComponent>
				: IDataModel<TIn, TOut>
				where TIn : ITransferObject, new()
				where TOut : IDataModel<TIn, TOut>
				where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        #region Implement INotifyPropertyChanged

        public virtual event PropertyChangedEventHandler PropertyChanged;
        public virtual event DataModelChangedEventHandler<TOut> ModelChanged;

        #endregion

        public abstract IDataModel<TIn, TOut> Clone();

        public TContext Context { get; protected set; }
        public bool IsChangeLoggingEnabled { get; set; }
        public TIn ValueObject { get; protected set; }

        private readonly List<ChangedPropertyEntry> _changedProperties = new List<ChangedPropertyEntry>();
        /// <summary>
        /// Static, so every instance of the same closed generic type shares one map; it stays null
        /// until a constructor obtains a cache entry.
        /// </summary>
        private static Dictionary<string, LogicalPropertyCacheEntry> LogicalPropertyDependencyMap;

        protected AbstractDataModel(TContext context) {
            Context = context;
            IsChangeLoggingEnabled = false;

            // Initialize logical dependencies between properties
            if (LogicalPropertyDependencyMap != null)
                return;

            // The parser gets this instance first, and then the map is read from
            // LogicalPropertyCache by runtime type. If that lookup returns null, the field stays
            // null and the next constructor repeats both steps.
            AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context).
                ParseLogicalPropertyAttributes<TIn, TOut>(this);
            LogicalPropertyDependencyMap = LogicalPropertyCache.Get(GetType());
        }

        /// <summary>
        /// Read-only, case-insensitive lookup of a public instance property by name. An unknown
        /// name returns null, the same as a property whose value is null.
        /// </summary>
        public object this[string propertyName] {
            get {
                var propInfo = GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
                return propInfo == null ? null : propInfo.GetValue(this, null);
            }
        }

        /// <summary>
        /// Logging is on while the subclass copies fields, so its SetProperty calls are collected
        /// instead of raised. The callback lets the subclass end collection early, and its later
        /// changes are then raised one by one. ModelChanged fires once with whatever was collected.
        /// </summary>
        public void Update(TIn transferObject) {
            ValueObject = transferObject;

            IsChangeLoggingEnabled = true;
            Update(transferObject, () => IsChangeLoggingEnabled = false);
            IsChangeLoggingEnabled = false;

            OnDataModelChanged();
        }

        /// <summary>
        /// Pending entries go to the current ModelChanged subscribers before both events lose all
        /// their handlers.
        /// </summary>
        public virtual void Reset() {
            ValueObject = new TIn();
            OnDataModelChanged();
            _changedProperties.Clear();
            PropertyChanged = null;
            ModelChanged = null;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <remarks>
        /// Subclass should provide an extra update method of the form
        ///  public void Update(Specific_TransferObject_Type obj) {
        ///      Update(obj, null);
        ///  }
        /// </remarks>
        protected abstract void Update(TIn transferObject, Action disableChangeLogging);

        #region Helper Methods

        protected bool HasLogicalDependencies(string propertyName) {
            return LogicalPropertyDependencyMap != null && LogicalPropertyDependencyMap.ContainsKey(propertyName);
        }

        protected LogicalPropertyCacheEntry GetLogicalPropertyCacheEntry(string propertyName) {
            if (!HasLogicalDependencies(propertyName))
                return null;
            return LogicalPropertyDependencyMap[propertyName];
        }

        /// <summary>
        /// Nothing is raised when no change was recorded. Subscribers receive a copy, so clearing
        /// the pending list afterwards does not empty theirs.
        /// </summary>
        protected virtual void OnDataModelChanged() {
            if (_changedProperties.Count == 0)
                return;
            var handler = ModelChanged;
            if (handler != null) handler(this, new DataModelChangedEvent<TOut>(this, new List<ChangedPropertyEntry>(_changedProperties)));
            _changedProperties.Clear();
        }

        /// <summary>
        /// Example: if FullName depends on FirstName, setting FirstName from A to B reads FullName
        /// before and after the assignment, then reports FirstName A to B and FullName old to new,
        /// even if FullName is unchanged.
        /// </summary>
        protected bool SetProperty<T>(string propertyName, ref T backingField, T newValue) {
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;

            var logicalValues = GetLogicalPropertiesOldValues(propertyName);

            var oldValue = backingField;
            backingField = newValue;

            OnPropertyChanged(propertyName, oldValue, newValue);

            if (logicalValues != null) {
                var entry = GetLogicalPropertyCacheEntry(propertyName);
                // Index i lines up with logicalValues because both walk entry.Targets in the same
                // order.
                for (var i = 0; i < entry.Targets.Count; i++)
                    OnPropertyChanged(entry.Targets[i].Name, logicalValues[i], entry.Targets[i].GetValue(this, null));
            }

            return true;
        }

        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue) {
            if (IsChangeLoggingEnabled) {
                AddPropertyChangedEntry(propertyName, oldValue, newValue);
                return;
            }

            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEvent(propertyName, oldValue, newValue));
        }

        /// <summary>
        /// A repeated change keeps the first OldValue and replaces NewValue, so 1 to 2 then 2 to 3
        /// gives one entry from 1 to 3. Returning to the start value still leaves an entry from 1
        /// to 1.
        /// </summary>
        protected void AddPropertyChangedEntry(string propertyName, object oldValue, object newValue) {
            var entry = _changedProperties.Where(e => e.PropertyName == propertyName);
            if (entry.Any()) {
                var argument = _changedProperties.First(e => e.PropertyName == propertyName);
                argument.NewValue = newValue;
            } else
                _changedProperties.Add(new ChangedPropertyEntry {
                    Model = this, PropertyName = propertyName, OldValue = oldValue, NewValue = newValue
                });
        }

        protected object[] GetLogicalPropertiesOldValues(string propertyName) {
            if (!HasLogicalDependencies(propertyName))
                return null;

            var entry = GetLogicalPropertyCacheEntry(propertyName);
            var result = new object[entry.Targets.Count];
            for (var i = 0; i < entry.Targets.Count; i++)
                result[i] = entry.Targets[i].GetValue(this, null);
            return result;
        }

        #endregion
    }
}
