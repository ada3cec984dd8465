namespace Tordedex.Library.Utils
{
    using System;
    using System.Reflection;
    using Data;

    /// <summary>
    /// Copies a source value into a target when Bind is called. With an object source, it copies
    /// again whenever the source raises PropertyChanged for the bound name.
    /// </summary>
    public class OneWayBinding
    {
        /// <summary>
        /// Pairs an object with a property name for the static Bind overloads.
        /// </summary>
        public class BindingProperties<T>
        {
            public T Object;
            public string PropertyName;

            public BindingProperties()
            {

            }

            public BindingProperties(T obj, string propName)
            {
                Object = obj;
                PropertyName = propName;
            }
        }

        /// <summary>
        /// Bind the target object.
        /// </summary>
        /// <param name='source'>Source.</param>
        /// <param name='target'>Target.</param>
        /// <typeparam name='TSource'>The 1st type parameter.</typeparam>
        /// <typeparam name='TTarget'>The 2nd type parameter.</typeparam>
        public static OneWayBinding Bind<TSource, TTarget>(BindingProperties<TSource> source,
                                                           BindingProperties<TTarget> target)
        {
            // Throws ArgumentNullException if either object is null or either name is null or
            // empty. The binding is applied immediately.
            OneWayBinding binding = new OneWayBinding(source.Object, source.PropertyName, target.Object, target.PropertyName);
            return binding.Bind();
        }


        /// <summary>
        /// Create a new OneWayBinding from a source property to a target Action.
        /// </summary>
        /// <param name='source'>Source object's choosen property.</param>
        /// <param name='target'>The target Action object.</param>
        /// <typeparam name='TSource'>The 1st type parameter.</typeparam>
        public static OneWayBinding Bind<TSource>(BindingProperties<TSource> source,
                                                   Action<object> target)
        {
            OneWayBinding binding = new OneWayBinding(source.Object, source.PropertyName, target);
            return binding.Bind();
        }

        private object _source;
        private Func<object> _sourceDelegate;
        private PropertyInfo _sourcePropertyInfo;
        private string _sourcePropertyName;

        private object _target;
        private Action<object> _targetDelegate;
        private PropertyInfo _targetPropertyInfo;
        private string _targetPropertyName;

        public object Source
        {
            get { return _source; }

            private set
            {
                // The check is against Tordedex.Library.Data.INotifyPropertyChanged. Objects
                // implementing only the System.ComponentModel interface are rejected.
                if (!(value is INotifyPropertyChanged) && !(value is Func<object>))
                    throw new InvalidOperationException(
                        "The source for a Binding must be an instance of INotifyPropertyChanged or a Func<object> callback without any parameters.");

                _source = value;
            }
        }

        public string SourcePropertyName
        {
            get { return _sourcePropertyName; }

            private set { _sourcePropertyName = value; }
        }

        public object Target
        {
            get { return _target; }

            private set { _target = value; }
        }

        public string TargetPropertyName
        {
            get { return _targetPropertyName; }

            private set { _targetPropertyName = value; }
        }

        /// <summary>
        /// Create a OneWayBinding from a field (of an object) to another objects' field.
        /// </summary>
        /// <param name='source'>Source object.</param>
        /// <param name='sourcePropertyName'>Source object's choosen property.</param>
        /// <param name='target'>Target object.</param>
        /// <param name='targetPropertyName'>Target object's choosen property.</param>
        public OneWayBinding(object source, string sourcePropertyName, object target, string targetPropertyName)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // An empty name is also rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(sourcePropertyName))
                throw new ArgumentNullException("sourcePropertyName");
            if (target == null)
                throw new ArgumentNullException("target");
            if (string.IsNullOrEmpty(targetPropertyName))
                throw new ArgumentNullException("targetPropertyName");

            Source = source;
            SourcePropertyName = sourcePropertyName;
            Target = target;
            TargetPropertyName = targetPropertyName;
        }
			
        /// <summary>
        /// Create a OneWayBinding from a callback (a field supplier) to a callback (a field receiver).
        /// </summary>
        /// <param name='source'>Source callback.</param>
        /// <param name='target'>Target callback.</param>
        public OneWayBinding(Func<object> source, Action<object> target)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");

            // With delegates on both sides nothing subscribes to changes, so the target is updated
            // only by explicit Bind calls.
            _sourceDelegate = source;
            _targetDelegate = target;
        }

        /// <summary>
        /// Create a OneWayBinding from an object's property an object's action.
        /// </summary>
        /// <param name='source'>Source object.</param>
        /// <param name='sourcePropertyName'>Source object's property.</param>
        /// <param name='target'>The target Action to provide the source with.</param>
        public OneWayBinding(object source, string sourcePropertyName, Action<object> target)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (string.IsNullOrEmpty(sourcePropertyName))
                throw new ArgumentNullException("sourcePropertyName");
            if (target == null)
                throw new ArgumentNullException("target");

            Source = source;
            SourcePropertyName = sourcePropertyName;
            _targetDelegate = target;
        }

        /// <summary>
        /// Create an Action (a value provider for the OneWayBinding from an objects action) and a object's propertywill receive the evaulation of the Action.
        /// </summary>
        /// <param name='source'>The Action (the value provider of the OneWayBinding). -- like a Function :)</param>
        /// <param name='target'>Target object to receive the action's result.</param>
        /// <param name='targetPropertyName'>Target object's property to receive the action's result.</param>
        public OneWayBinding(Func<object> source, object target, string targetPropertyName)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");
            if (string.IsNullOrEmpty(targetPropertyName))
                throw new ArgumentNullException("targetPropertyName");

            _sourceDelegate = source;
            Target = target;
            TargetPropertyName = targetPropertyName;
        }

        public OneWayBinding Bind()
        {
            // The lookup and the subscription happen on the first Bind only. Later calls,
            // including those from HandlePropertyChanged, reuse them and just copy the value.
            if (_sourcePropertyInfo == null && _sourceDelegate == null)
            {
                // The name must match a public instance property, ignoring case. If none matches,
                // the lookup yields null and the first read fails.
                _sourcePropertyInfo = _source.GetType().GetProperty(_sourcePropertyName,
                                                                      BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                                      BindingFlags.Public |
                                                                      BindingFlags.GetProperty);
              
                ((INotifyPropertyChanged) _source).PropertyChanged += HandlePropertyChanged;
               
                    _sourceDelegate = () => _sourcePropertyInfo.GetValue(_source, null);
            }

            if (_targetPropertyInfo == null && _targetDelegate == null)
            {
                _targetPropertyInfo = _target.GetType().GetProperty(_targetPropertyName,
                                                                      BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                                      BindingFlags.Public |
                                                                      BindingFlags.SetProperty);
                // SetValue does no conversion, so the source value must be assignable to the
                // target property's type.
                _targetDelegate = (value) => {_targetPropertyInfo.SetValue(_target, value, null);};
            }

            // Copies at once, so when Bind returns the target already holds the current source
            // value.
            _targetDelegate(_sourceDelegate());
            return this;
        }

        /// <summary>
        /// Unsubscribes from the source and drops references. Delegates passed to the constructors
        /// are kept.
        /// </summary>
        public void Clear()
        {
            var notifier = Source as INotifyPropertyChanged;
            if (notifier != null)
                notifier.PropertyChanged -= HandlePropertyChanged;
            _source = null;
            _target = null;

            _sourcePropertyInfo = null;
            _targetPropertyInfo = null;

            _sourcePropertyName = "";
            _targetPropertyName = "";
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // The event name must equal the name as given, including case, even though the
            // property lookup ignores case.
            if (evt.PropertyName == _sourcePropertyName) Bind();
        }
    }
}
